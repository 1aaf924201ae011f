/*
 * Declares the public SqlSourceHelper class, which defines no members or behavior.
 */
namespace SelsaRen.Generate.UI.Controls
{
    public class SqlSourceHelper
    {
    }
}
