/*
 * Txt, Csv and Xls are 0 to 2 and None is 3, so the zero default is Txt.
 */
namespace SelsaRen.Generate.UI.Controls
{
    public enum FileType
    {
        Txt = 0,
        Csv = 1,
        Xls = 2,
        None = 3
    }
}
