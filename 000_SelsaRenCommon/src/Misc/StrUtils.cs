using System.Security;

namespace SelsaRen.Common.Misc
{
    public static class StrUtils
    {
        /// <summary>
        /// The text with the XML special characters escaped
        /// </summary>
        public static string XmlEncode(this string s)
        {
            return s == null ? string.Empty : SecurityElement.Escape(s);
        }
    }
}
