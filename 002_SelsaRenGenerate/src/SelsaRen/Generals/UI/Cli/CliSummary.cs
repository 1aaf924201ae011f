/*
 * Base for command-line summary output. Derived classes print messages through a subscribable
 * event, write text to files, and build table headers from shared formatting constants.
 */
#region Usings

using System.IO;
using SelsaRen.Common.Logging;

#endregion

namespace SelsaRen.Generals.UI.Cli
{
    /// <summary>
    /// Common summary helper class for CLI
    /// </summary>
    public class CliSummary
    {
        public delegate void MessagePrinter(string message);

        public event MessagePrinter OnMessagePrint;

        /// <summary>
        /// Print message on CLI console
        /// </summary>
        /// <param name="msg"></param>
        protected void PrintMessage(string msg)
        {
            // With no subscriber the message is silently dropped, so printing happens only when a
            // caller attaches a handler.
            if (OnMessagePrint != null)
            {
                OnMessagePrint(msg);
            }
        }

        protected void WriteToFile(string content, string fileName)
        {
            // StreamWriter creates or overwrites the file. Errors while writing are logged and not
            // rethrown, but a path that cannot be opened fails in the constructor, before the try
            // block, and propagates to the caller.
            using (var writer = new StreamWriter(fileName))
            {
                try
                {
                    writer.Write(content);
                }
                catch (System.Exception e)
                {
                    Logger.Exception(e);
                }
                finally
                {
                    writer.Flush();
                    writer.Close();
                }
            }
        } //WriteToFile()

        #region Constants

        /// <summary>
        /// In the headers below, {0,-50} left-aligns the name in 50 characters and {2,9}
        /// right-aligns counts in 9. Rows formatted with the same widths line up under these
        /// headers.
        /// </summary>
        protected string DASHES = "--------------------------------------------------------------------------------------------------------------------------";
        protected string EMPTY_LINE = " ";

        //Comparison summary
        protected string COMPARISON_TABLE_HEADER = string.Format("\t{0, -50} {1, -30} {2, 9}",
            "Name",
            "Schema",
            "Rows");

        //Post-synchronization
        protected string POST_SYNC_TABLE_HEADER = string.Format("\t{0, -50} {1, -30} {2, 9} {3, 9} {4, 9}",
            "Name",
            "Schema",
            "Updated",
            "Added",
            "Deleted");

        #endregion
    }
}
