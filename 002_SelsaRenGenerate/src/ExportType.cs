/// <summary>
/// Export kinds numbered 0 to 6, where None is zero and so the default value.
/// </summary>
public enum ExportType
{
    None = 0,
    Database = 1,
    CSV = 2,
    XML = 3,
    SQL = 4,
    JSON = 5,
    Excel = 6
}
