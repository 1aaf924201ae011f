/*
 * Builds a plain-text summary of a data-generation run from a DataGeneratorPostGenerationSummary.
 * It also records on the report whether the run inserted exactly the expected number of rows. In
 * normal mode the summary is written to a log file in a dated folder under the product's documents
 * folder and is also returned. When the static ReportToCli flag is set, no file is written and
 * only the top-level exception messages of failed tables are returned. The flag is shared
 * process-wide, so it must be set before FormatSummary is called.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SelsaRen.Common.Logging;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.PostGenerationSummary;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.Console
{
    /// <summary>
    /// Class that act as an interface for formatting and logging
    /// </summary>
    public class CliLogger
    {
        /// <summary>
        /// Process-wide switch behind ReportToCli: false makes FormatSummary write and return the
        /// full summary, true makes it return only the collected exception messages.
        /// </summary>
        private static bool m_reportToCli = false;

        /// <summary>
        /// Formats a post generation summary into a string.
        /// </summary>
        /// <param name="summary">The summary to format</param>
        /// <param name="report">The report whose database result is set</param>
        /// <param name="dbLogPath">Path of the written log file</param>
        /// <returns>A string that can be used to log a summary</returns>
        internal static string FormatSummary(PostGenerationReport report, DataGeneratorPostGenerationSummary summary, out string dbLogPath)
        {
            // Assigned first so the out parameter has a value on every path; on the null-summary
            // return it stays empty.
            dbLogPath = string.Empty;

            // Receives only the top-level message of each table exception, and only in CLI mode;
            // it is the return value when ReportToCli is true.
            StringBuilder cliLog = new StringBuilder();


            // A null summary returns an empty string without touching report or creating any
            // folder or file.
            if (summary == null)
            {
                return "";
            }

            int totalExpectedRows = 0;

            // Only TableLevel entries are summed; other summary objects are ignored. Example:
            // tables expecting 1000 and 250 rows give 1250. With no tables the total stays 0.
            if (summary.SummaryObjects.Any(obj => obj is TableLevel))
            {
                totalExpectedRows =
                    summary.SummaryObjects.Where(obj => obj is TableLevel).Sum(obj => ((TableLevel)obj).ExpectedNumberOfRows);
            }

            StringBuilder stringBuilder = new StringBuilder();

            string server = string.Format("{0}   {1}", CliStrings.Server2Dots, summary.Server);
            stringBuilder.AppendLine(server);

            string database = string.Format("{0} {1}", CliStrings.Database2Dots, summary.Database);
            stringBuilder.AppendLine(database);

            stringBuilder.AppendLine();

            // The "n0" format adds group separators and no decimals, so 1250 prints as "1,250"
            // under a culture that uses commas.
            stringBuilder.AppendLine(string.Format("{0} {1}", CliStrings.ExpectedNumberOfRows2Dots, totalExpectedRows.ToString("n0")));
            stringBuilder.AppendLine();

            string startedAt = string.Format("{0} {1}", CliStrings.GenerationStarted2Dots, summary.StartTime.ToString());
            stringBuilder.AppendLine(startedAt);
            stringBuilder.AppendLine("============================================");

            // Numbering uses the position in SummaryObjects, so non-table entries leave gaps: with
            // a non-table object at index 0, the first table prints as "2.".
            for (int i = 0; i < summary.SummaryObjects.Count; i++)
            {
                if (summary.SummaryObjects[i] is TableLevel)
                {
                    TableLevel content = (TableLevel)summary.SummaryObjects[i];
                    stringBuilder.AppendLine(string.Format("{0}. {1}:", i + 1, content.Name));
                    stringBuilder.AppendLine();

                    stringBuilder.AppendLine(string.Format("\t{0} {1}", CliStrings.ExpectedNumberOfRows2Dots, content.ExpectedNumberOfRows.ToString("n0")));
                    stringBuilder.AppendLine(string.Format("\t{0} {1}", CliStrings.ActualNumberOfInsertedRows2Dots, content.TotalRows.ToString("n0")));

                    stringBuilder.AppendLine();

                    Exception ex = content.Exception;
                    if (ex != null)
                    {
                        stringBuilder.AppendLine(string.Format("\t{0}", CliStrings.Exception2Dots));
                        stringBuilder.AppendLine();

                        if (m_reportToCli)
                        {
                            cliLog.AppendLine(ex.Message);
                        }

                        // Walks the whole InnerException chain with one indented line per level
                        // (type name and message), so the root cause ends up in the log too.
                        while (ex != null)
                        {
                            stringBuilder.AppendLine(string.Format("\t\t{0}: {1}", ex.GetType().ToString(), ex.Message));
                            stringBuilder.AppendLine();
                            ex = ex.InnerException;
                        }
                    }
                }
            }
            stringBuilder.AppendLine("============================================");
            stringBuilder.AppendLine(string.Format("{0} {1}", CliStrings.TotalNumberOfInsertedRows2Dots, summary.TotalRows.ToString("n0")));
            stringBuilder.AppendLine();

            string endedAt = string.Format("{0} {1}", CliStrings.GenerationEnded2Dots, summary.EndTime.ToString());
            stringBuilder.AppendLine(endedAt);
            stringBuilder.AppendLine();

            TimeSpan duration = summary.EndTime - summary.StartTime;
            stringBuilder.AppendLine($"hours: {duration.Hours}, minutes: {duration.Minutes}, seconds: {duration.Seconds}");
            stringBuilder.AppendLine();

            // Success means the grand inserted total equals the summed expected rows. A shortfall
            // fails the run even when no table recorded an exception. From here on, report must
            // not be null.
            if (totalExpectedRows == summary.TotalRows)
            {
                report.DbReport.Succeded = true;
                stringBuilder.AppendLine(CliStrings.Succeeded);
            }
            else
            {
                report.DbReport.Succeded = false;
                stringBuilder.AppendLine(CliStrings.Failed);
            }

            string databaseServer = summary.Server;
            if (databaseServer.Contains(@"\"))
            {
                databaseServer = databaseServer.Replace(@"\", "");
            }

            // Backslashes are removed because the database name becomes part of the log file name
            // below; "a\b" becomes "ab".
            string databaseName = summary.Database;
            if (databaseName.Contains(@"\"))
            {
                databaseName = databaseName.Replace(@"\", "");
            }

            var dateTime = DateTime.Now;
            // Month and day are not zero-padded, so month 3, day 5 ends the folder name with
            // "_3_5". One folder is used per calendar day.
            string dateForFileName = $"_{dateTime.Year}_{dateTime.Month}_{dateTime.Day}";
            string logFolderPath = Path.Combine(GenerateCommon.Instance.ProductFolderInMyDocuments, $"{"IxvaVelReport"}{dateForFileName}");
            // The folder is created in CLI mode as well, even though no file is then written into
            // it.
            if (!Directory.Exists(logFolderPath))
            {
                Directory.CreateDirectory(logFolderPath);
            }

            // A leading "!" marks the log of a run whose inserted total differs from the expected
            // total, so such runs can be told apart by file name.
            var isAnySource = totalExpectedRows == summary.TotalRows ? string.Empty : "!";
            dbLogPath = Path.Combine(logFolderPath, 
                $"{isAnySource}{databaseName}{DateTime.Now.ToString("hhmmfff")}.log");
            // In file mode the full text is written and returned. In CLI mode dbLogPath still
            // holds a path, but no file was written there.
            if (!m_reportToCli)
            {
                using (StreamWriter file = new StreamWriter(dbLogPath))
                {
                    file.Write(stringBuilder.ToString());
                }

                return stringBuilder.ToString();
            }


            return cliLog.ToString();
        }

        /// <summary>
        /// Affects every later FormatSummary call in the process, so set it before summaries are
        /// formatted.
        /// </summary>
        public static bool ReportToCli
        {
            get
            {
                return m_reportToCli;
            }
            set
            {
                m_reportToCli = value;
            }
        }
    }
}
