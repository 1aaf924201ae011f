/*
 * Collects a program's switches in categories, parses the argument array against them, and writes
 * the help as wrapped text or as an HTML page. Parse searches AllSwitches, so every switch must be
 * added to a category or directly before Parse runs. The three built-in switches always sit in
 * Additional. The help lists categories in the order they were added, then a General category for
 * uncategorised switches, then Additional. ComConsole separately redirects console output to a
 * file for /out, keeping the original writer in static state between InitializeConsoleMode and
 * UninitializeConsoleMode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SelsaRen.Common.Cli
{
    /// <summary>
    /// A named group of switches in the help
    /// </summary>
    public class CliCategory
    {
        internal CliCategory(string name, string description)
        {
            Name = name;
            Description = description;
            Switches = new List<CliSwitch>();
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public List<CliSwitch> Switches { get; private set; }

        public void Add(CliSwitch sw)
        {
            // Nothing stops the same switch from being added twice or to two categories.
            Switches.Add(sw);
        }
    }

    /// <summary>
    /// The switches of a program: parses the arguments and writes the help.
    /// /? (/help), /out (/out_to) and /hth (/help_to_html) are built in.
    /// </summary>
    public class CliSwitchCollection
    {
        // return codes of the parser; the program's own return codes keep the same numbers
        public const int InvalidSwitchCode = 2;
        public const int MissingArgumentCode = 3;
        public const int InvalidValueCode = 4;
        public const int DuplicatedSwitchesCode = 6;

        private readonly List<CliCategory> m_categories = new List<CliCategory>();
        private readonly List<CliSwitch> m_switches = new List<CliSwitch>();

        public CliSwitchCollection()
        {
            // Lookup in Parse takes the first match in AllSwitches order, and the built-in
            // switches come last, so a program switch reusing "?", "out" or "hth" would be found
            // instead of them.
            Help = new CliBooleanSwitch("?", "help", "Shows this help.");
            OutputTo = new CliStringSwitch("out", "out_to", "Writes the output to the given file instead of the console.");
            HelpToHtml = new CliStringSwitch("hth", "help_to_html", "Writes the help to the given HTML file.");
            Additional = new CliCategory("Additional", "Help and output");
            Additional.Add(Help);
            Additional.Add(OutputTo);
            Additional.Add(HelpToHtml);
        }

        public CliBooleanSwitch Help { get; private set; }

        public CliStringSwitch OutputTo { get; private set; }

        public CliStringSwitch HelpToHtml { get; private set; }

        /// <summary>
        /// The category of the built-in switches, listed last
        /// </summary>
        public CliCategory Additional { get; private set; }

        /// <summary>
        /// Whether the help was asked for (/? or /help, or /hth)
        /// </summary>
        public bool IsHelp
        {
            get { return Help.IsApplied || HelpToHtml.IsApplied; }
        }

        public CliCategory AddCategory(string name, string description)
        {
            var category = new CliCategory(name, description);
            m_categories.Add(category);
            return category;
        }

        public void Add(CliSwitch sw)
        {
            m_switches.Add(sw);
        }

        /// <summary>
        /// Every switch: the categorised ones, the uncategorised ones, then the built-in ones
        /// </summary>
        public IEnumerable<CliSwitch> AllSwitches
        {
            // This order decides which switch wins in Parse when two switches share a name.
            get { return m_categories.SelectMany(c => c.Switches).Concat(m_switches).Concat(Additional.Switches); }
        }

        /// <summary>
        /// Applies the arguments to the switches; an unknown, duplicated or malformed switch throws a CliException
        /// </summary>
        public void Parse(string[] args)
        {
            // Duplicates are tracked by switch object, so "/out:a /out_to:b" is rejected too: both
            // names lead to the same switch.
            var seen = new HashSet<CliSwitch>();
            // A null args array is treated as no arguments.
            foreach (string arg in args ?? new string[0])
            {
                // Positional arguments without / or - are rejected with InvalidSwitchCode.
                if (CliSwitch.NameOf(arg) == null)
                    throw new CliException(InvalidSwitchCode, string.Format(CultureInfo.InvariantCulture, "Unknown argument '{0}'.", arg));
                CliSwitch sw = AllSwitches.FirstOrDefault(s => s.HasNameAs(arg));
                if (sw == null)
                    throw new CliException(InvalidSwitchCode, string.Format(CultureInfo.InvariantCulture, "Unknown switch '{0}'.", arg));
                if (!seen.Add(sw))
                    throw new CliException(DuplicatedSwitchesCode, string.Format(CultureInfo.InvariantCulture, "Switch /{0} is given more than once.", sw.FullName));
                int colon = arg.IndexOf(':');
                // Only the first colon splits the argument, so "/out:C:\x.txt" gives the value
                // "C:\x.txt".
                sw.Apply(colon < 0 ? null : arg.Substring(colon + 1));
            }
        }

        private IEnumerable<CliCategory> HelpCategories()
        {
            // The General category is built anew on each call and is never stored in m_categories.
            var all = new List<CliCategory>(m_categories);
            if (m_switches.Count > 0)
            {
                var general = new CliCategory("General", string.Empty);
                general.Switches.AddRange(m_switches);
                all.Add(general);
            }
            all.Add(Additional);
            return all;
        }

        /// <summary>
        /// Writes the help: every switch that is not hidden, by category, with its names and description
        /// </summary>
        public void WriteHelp(TextWriter writer, int width)
        {
            // The names column is 36 characters wide, and descriptions start at that column.
            const int indent = 36;
            foreach (CliCategory category in HelpCategories())
            {
                writer.WriteLine();
                writer.WriteLine(string.IsNullOrEmpty(category.Description) ? category.Name + ":" : category.Name + " (" + category.Description + "):");
                foreach (CliSwitch sw in category.Switches.Where(s => !s.Hidden))
                {
                    string names = "  /" + sw.ShortName + ", /" + sw.FullName + (sw.TakesValue ? ":" + sw.ValueHint : string.Empty);
                    var text = new StringBuilder(sw.Description ?? string.Empty);
                    var stringSwitch = sw as CliStringSwitch;
                    if (stringSwitch != null && stringSwitch.DefaultValue != null)
                        text.Append(" (default: " + stringSwitch.DefaultValue + ")");
                    var enumSwitch = sw as CliEnumSwitch;
                    if (enumSwitch != null)
                        text.Append(" Values: " + string.Join("; ", enumSwitch.ValueHelp()) + ".");
                    // Names that fill the column get a line of their own, and the description then
                    // starts on the next line at the indent.
                    if (names.Length >= indent)
                    {
                        writer.WriteLine(names);
                        names = string.Empty;
                    }
                    // Each description line gets width - 37 characters, but never fewer than 20. A
                    // width of 80 gives 43.
                    WriteWrapped(writer, names.PadRight(indent), text.ToString(), Math.Max(width - indent - 1, 20), indent);
                }
            }
        }

        private static void WriteWrapped(TextWriter writer, string first, string text, int width, int indent)
        {
            var line = new StringBuilder(first);
            int length = 0;
            foreach (string word in text.Split(' '))
            {
                // Length counts only the description text, not the prefix. A single word longer
                // than the width still goes on a line of its own, since the check needs a word
                // already on the line.
                if (length > 0 && length + word.Length + 1 > width)
                {
                    writer.WriteLine(line.ToString());
                    line.Clear().Append(new string(' ', indent));
                    length = 0;
                }
                if (length > 0)
                {
                    line.Append(' ');
                    length++;
                }
                line.Append(word);
                length += word.Length;
            }
            writer.WriteLine(line.ToString());
        }

        /// <summary>
        /// Writes the help as an HTML page: a table of switches per category, and the return codes
        /// </summary>
        public void WriteHelpHtml(TextWriter writer, string title, IDictionary<int, string> returnCodes)
        {
            // Titles, names, hints and descriptions are HTML-encoded. Unlike the text help, the
            // table leaves out string defaults and the enum value list.
            writer.WriteLine("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{0}</title></head><body>", WebUtility.HtmlEncode(title));
            writer.WriteLine("<h1>{0}</h1>", WebUtility.HtmlEncode(title));
            foreach (CliCategory category in HelpCategories())
            {
                writer.WriteLine("<h2>{0}</h2><table border=\"1\"><tr><th>Switch</th><th>Description</th></tr>", WebUtility.HtmlEncode(category.Name));
                foreach (CliSwitch sw in category.Switches.Where(s => !s.Hidden))
                {
                    writer.WriteLine("<tr><td>/{0}, /{1}{2}</td><td>{3}</td></tr>", WebUtility.HtmlEncode(sw.ShortName), WebUtility.HtmlEncode(sw.FullName),
                        WebUtility.HtmlEncode(sw.TakesValue ? ":" + sw.ValueHint : string.Empty), WebUtility.HtmlEncode(sw.Description ?? string.Empty));
                }
                writer.WriteLine("</table>");
            }
            writer.WriteLine("<h2>Return codes</h2><table border=\"1\"><tr><th>Code</th><th>Meaning</th></tr>");
            // Return codes are written in the dictionary's enumeration order.
            foreach (var code in returnCodes)
            {
                writer.WriteLine("<tr><td>{0}</td><td>{1}</td></tr>", code.Key, WebUtility.HtmlEncode(code.Value));
            }
            writer.WriteLine("</table></body></html>");
        }
    }

    /// <summary>
    /// The console of a command-line run: messages go to it instead of message boxes, and with /out:file
    /// (or /out_to:file) what the run writes goes to that file
    /// </summary>
    public static class ComConsole
    {
        private static TextWriter s_console;
        private static StreamWriter s_file;

        public static bool IsConsoleMode { get; private set; }

        public static void InitializeConsoleMode(string[] args)
        {
            IsConsoleMode = true;
            var output = new CliStringSwitch("out", "out_to", string.Empty);
            // The raw arguments are scanned here, apart from Parse, using a throwaway switch with
            // the same names. Only an argument with a colon after its first character counts, and
            // the first one found is used.
            string arg = (args ?? new string[0]).FirstOrDefault(a => output.HasNameAs(a) && a.IndexOf(':') > 0);
            // Without /out the console is left as it is, and a second call while a file is open
            // changes nothing.
            if (arg == null || s_file != null)
                return;
            // An existing file is overwritten and written as UTF-8 without a byte-order mark.
            // Quotes around the path are trimmed.
            s_file = new StreamWriter(arg.Substring(arg.IndexOf(':') + 1).Trim('"'), false, new UTF8Encoding(false));
            s_console = Console.Out;
            Console.SetOut(s_file);
        }

        public static void UninitializeConsoleMode()
        {
            IsConsoleMode = false;
            if (s_file == null)
                return;
            // The saved console writer is restored before the file is disposed, which flushes what
            // was written to it.
            Console.SetOut(s_console);
            s_file.Dispose();
            s_file = null;
        }
    }
}
