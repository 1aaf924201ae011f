namespace SelsaRen.Generate.UI.Controls
{
    /// <summary>
    /// When loading this interface it is assumed that class will implement method
    /// ReadyForGenerate. This method is used to check whether there is property
    /// set in order to generate data later.
    /// </summary>
    public interface ICheckKeyProperties : ITestGeneratorView
    {
        /// <summary>
        /// Form if going to generate data is even valid
        /// </summary>
        /// <returns>Return true if ready, false otherwise</returns>
        bool ReadyForGenerate();
    }
}
