using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.Generate.Core.Interfaces
{
    /// <summary>
    /// Updates flow both ways: a child reports up with a flag, and a parent pushes its Table down.
    /// </summary>
    public interface IUpdatable
    {
        /// <summary>
        /// Update from child interface which implements class
        /// </summary>
        /// <param name="isTrue">Update indicator</param>
        void UpdateFromChild(bool isTrue);

        /// <summary>
        /// Update child from parent
        /// </summary>
        /// <param name="table">Reference to parent object</param>
        void UpdateChild(Table table);
    }
}
