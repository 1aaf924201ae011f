/*
 * AreEqual compares case-insensitively, two nulls counting equal; HasLength is false for null or
 * empty strings.
 */
namespace SelsaRen.Generate.Core
{
    internal static class StringUtils
    {
        internal static bool AreEqual(string s1, string s2)
        {
            return string.Compare(s1, s2, true) == 0;
        }

        internal static bool HasLength(string value)
        {
            return value != null && value.Length > 0;
        }
    }
}
