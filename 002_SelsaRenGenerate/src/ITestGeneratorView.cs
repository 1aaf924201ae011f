/*
 * Pairs a parameterless UpdateView with UpdateModel, which returns a bool to its caller.
 */
namespace SelsaRen.Generate
{
    public interface ITestGeneratorView
    {
        void UpdateView();

        bool UpdateModel();
    }
}
