/*
 * Generator kinds numbered 0 to 8, covering spatial, date and time, Boolean, predefined and
 * regular-expression values, plus Other.
 */
namespace SelsaRen.Generate.UI.Controls
{
    public enum GeneratorType
    {
        Geography = 0,
        Geometry = 1,
        DateTime = 2,
        DateTimeOffset = 3,
        Time = 4,
        Boolean = 5,
        Other = 6,
        Predefined = 7,
        RegularExpression = 8
    }
}
