/*
 * Image positions 0 to 4 for database, table, column, primary key and foreign key.
 */
namespace SelsaRen.Generate.UI.Enums
{
    public enum DbTreeviewImageList
    {
        Database = 0,
        Table = 1,
        Column = 2,
        PrimaryKey = 3,
        ForeignKey = 4
    }
}
