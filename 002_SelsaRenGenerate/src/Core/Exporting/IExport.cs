/*
 * Declares an Export action that takes a path string and returns nothing.
 */
namespace SelsaRen.Generate.Core.Exporting
{
    internal interface IExport
    {
        void Export(string path);
    }
}
