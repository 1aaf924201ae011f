/*
 * Declares a SnippetHelper class with no members in the regular-expression generator namespace.
 */
namespace SelsaRen.Generate.UI.Controls.StandardGenerators.RegularExpression
{
    public class SnippetHelper
    {
    }
}
