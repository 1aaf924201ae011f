// Stand-in for System.Management.Automation.WildcardPattern (the PowerShell runtime does not run on Mono):
// * any characters, ? one character, [abc] / [a-z] one of a set, ` escapes; matches the whole text, ignoring case.
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management.Automation
{
    public sealed class WildcardPattern
    {
        private readonly Regex m_regex;

        public WildcardPattern(string pattern)
        {
            var sb = new StringBuilder("^");
            bool inSet = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '`' && i + 1 < pattern.Length)
                    sb.Append(Regex.Escape(pattern[++i].ToString()));
                else if (inSet)
                {
                    inSet = c != ']';
                    sb.Append(c == ']' ? "]" : c == '-' ? "-" : Regex.Escape(c.ToString()));
                }
                else if (c == '[')
                {
                    inSet = true;
                    sb.Append('[');
                }
                else if (c == '*')
                    sb.Append(".*");
                else if (c == '?')
                    sb.Append('.');
                else
                    sb.Append(Regex.Escape(c.ToString()));
            }
            // Matching here always ignores case, unlike PowerShell's WildcardPattern, whose
            // single-argument constructor uses WildcardOptions.None and matches case-sensitively.
            m_regex = new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        public bool IsMatch(string input)
        {
            return input != null && m_regex.IsMatch(input);
        }
    }
}
