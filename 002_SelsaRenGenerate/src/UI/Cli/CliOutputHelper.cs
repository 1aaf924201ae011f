/*
 * Prints the generator's command-line help and diagnostics, and finds the folder and file used for
 * the warnings log. PrintReturnCodes takes its entries from ExtractReturnCodes and prints them as
 * a numbered table. It pads each label with AddWithSpace and wraps each description with
 * SplitTextToLines, so every description starts in the same column. Other output goes through
 * PrintMessage and WriteToFile, which come from the base CliSummary.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generals.UI.Cli;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.UI.Cli
{
    /// <summary>
    /// Defines output messages
    /// </summary>
    public class CliOutputHelper:CliSummary
    {
        /// <summary>
        /// Defines custom return code for empty tables in database
        /// </summary>
        public const int NoEmptyTables = 104;

        /// <summary>
        /// Outputs Warnings summary in verbose mode
        /// </summary>
        public void OutputWarningsVerbose()
        {
            
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("\n ");
            stringBuilder.AppendLine(DASHES);
            stringBuilder.AppendLine("\n ");
            stringBuilder.AppendLine("Warnings:"); ;
            stringBuilder.AppendLine("\n ");
        }

        /// <summary>
        /// Prints the return codes
        /// </summary>
        /// <param name="consoleWidth">Console window width</param>
        public void PrintReturnCodes(int consoleWidth)
        {
            // Entries are numbered 101, 102 and so on, in the order the dictionary enumerates
            // them.
            Dictionary<string, string> returnCodes = ExtractReturnCodes();

            int maxLength = 0;
            foreach (string key in returnCodes.Keys)
            {
                maxLength = Math.Max(maxLength, key.Length);
            }

            const int padding = 3;
            const int descriptionStartIndex = 33;
            const int start = 101;

            int number = start;
            foreach (var pair in returnCodes)
            {
                StringBuilder stringBuilder = new StringBuilder();

                // Only single-digit numbers get a leading space, and codes start at 101, so the
                // second format runs. For 101 and "No included tables" it gives "101 - No included
                // tables", which is 24 characters.
                string line = string.Format(number.ToString().Length == 1 ? " {0} - {1}" : "{0} - {1}", number, pair.Key);
                // In that case 33 - 24 = 9 spaces follow, then ": ", so the description starts at
                // column 35. A key longer than 27 characters gives a negative count, which adds no
                // spaces.
                int whites = descriptionStartIndex - line.Length;

                stringBuilder.Append(line);
                stringBuilder.Append(AddWithSpace(whites));
                stringBuilder.Append(": ");

                StringCollection lines = new StringCollection();
                // The padding and one extra character stay free at the right edge, so an 80-column
                // console allows 80 - 33 - 3 - 1 = 43 characters per description line.
                var lineWidth = consoleWidth - descriptionStartIndex - padding - 1;

                SplitTextToLines(lines, pair.Value, lineWidth);
                stringBuilder.Append(lines[0]);

                if (lines.Count > 1)
                {
                    for (int i = 1; i < lines.Count; i++)
                    {
                        stringBuilder.Append("\n");
                        // Continuation lines are indented 35 spaces, the width of the label plus
                        // ": ", so they line up under the first line.
                        stringBuilder.Append(AddWithSpace(descriptionStartIndex + 2));
                        stringBuilder.Append(lines[i]);

                    }
                }

                System.Console.WriteLine(stringBuilder.ToString());

                number ++;
            }
        }

        /// <summary>
        /// Gets the application specific return codes with their descriptions
        /// </summary>
        public static Dictionary<string, string> ExtractReturnCodes()
        {
            // A new dictionary is built on each call. The fourth entry's text comes from
            // CliStrings resources, and a key equal to another one would make the initializer
            // throw ArgumentException.
            Dictionary<string, string> returnCodes = new Dictionary<string, string>
            {
                {"No included tables", "No tables were included, see output for more information" },
                {"No excluded tables", "No tables were excluded, see output for more information" },
                {"Failed to load database", "Error during loading from database" },
                {CliStrings.NoEmptyTables, CliStrings.NoEmptyTablesDescription},
            };

            return returnCodes;
        }
        /// <summary>
        /// A count of zero or less gives an empty string.
        /// </summary>
        private static string AddWithSpace(int numberOfWhiteSpaces)
        {
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < numberOfWhiteSpaces; i++)
            {
                stringBuilder.Append(" ");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Wraps greedily. Words are split on single spaces and added to the current line, which is
        /// flushed once the next word plus a space would pass lineWidth. With width 43, "No tables
        /// were included, see output for more information" gives "No tables were included, see
        /// output for" (39) and "more information", because adding "more" would make 44.
        /// </summary>
        private static void SplitTextToLines(StringCollection lines, string text, int lineWidth)
        {
            string[] split = text.Split(' ');
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var word in split)
            {
                if (stringBuilder.Length > lineWidth || (stringBuilder.Length + word.Length + 1) > lineWidth)
                {
                    lines.Add(stringBuilder.ToString());
                    stringBuilder.Length = 0;
                }

                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(' ');
                }
                var tempWord = word;
                // A word wider than the line is cut into width-sized pieces, each added as its own
                // line, and only the remainder stays in the builder.
                while (tempWord.Length > lineWidth)
                {
                    lines.Add(tempWord.Substring(0, lineWidth));
                    tempWord = tempWord.Substring(lineWidth);
                }

                stringBuilder.Append(tempWord);

            }
            // The loop never flushes the last partial line, so it is added here.
            if (stringBuilder.Length > 0)
            {
                lines.Add(stringBuilder.ToString());
            }
        }
        #region PrintVerboseMessages

        public static string LocalAppWarningsLogFileName
        {
            get { return Path.Combine(LocalAppLogDirectory, "warnings.log"); }
        }

        /// <summary>
        /// Every access builds the path from GenerateProject.TemporaryPath and creates the LOG
        /// folder if it is missing. Reading LocalAppWarningsLogFileName therefore also creates its
        /// folder.
        /// </summary>
        public static string LocalAppLogDirectory
        {
            get
            {
                var directory = Path.Combine(GenerateProject.TemporaryPath, "LOG");

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                return directory;
            }
        }

        /// <summary>
        /// Sends the message to PrintMessage and then passes it, with the warnings.log path, to
        /// WriteToFile.
        /// </summary>
        private void ConsoleWriteLineAndLogIt(string message)
        {
            PrintMessage(message);
            WriteToFile(message, LocalAppWarningsLogFileName);
        }

        /// <summary>
        /// Prints list of schemas and tables that are selected for data generation
        /// </summary>
        public void PrintTables()
        {
            // Lists only the tables whose Checked flag is set in the shared GenerateCommon
            // instance. Each one is printed in its string form after two spaces, and a blank line
            // ends the list.
            List<DataGenerator.Objects.Table> databaseTables = ViewModel.Common.GenerateCommon.Instance.Tables.FindAll(t => t.Checked);


            PrintMessage("---------------------------------------------------------------");
            PrintMessage("Tables to process:");
            PrintMessage("---------------------------------------------------------------");
            foreach (var table in databaseTables)
            {
                PrintMessage("  " + table);
            }

            PrintMessage("");
        }
        #endregion
    }
}
