using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using SelsaRen.Activation;
using SelsaRen.Common.Cli;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Cli;

namespace SelsaRen.Generate.Console
{
    /// <summary>
    /// Runs the program from the command line: reads the switches, loads the schema (a SQL script, a project or a
    /// database), generates the outputs asked for and reports; returns the run's return code.
    /// </summary>
    public class GenerateProcessor
    {
        public static bool IsConsole { get; set; }

        public static bool IncludeApplied { get; set; }

        public static string[] incArray { get; set; } = new string[0];

        public static bool ExcludeApplied { get; set; }

        public static string[] excArray { get; set; } = new string[0];

        public static bool IncludeDependentApplied { get; set; }

        public static bool AllowNullApplied { get; set; }

        public static int AllowNull { get; set; }

        public static bool ClearData { get; set; }

        public static bool RowCountApplied { get; set; }

        public static int TotalRows { get; set; }

        public static int ExecutionTime { get; set; }

        public static bool ShuffleApplied { get; set; }

        public static bool UniqueApplied { get; set; }

        public static bool ErrorHandlingApplied { get; set; }

        public static string ErrorHandling { get; set; }

        public static bool FillEmptyTablesOnly { get; set; }

        public static bool IgnoreProjectObjectSelection { get; set; }

        public int Process(string[] args)
        {
            IsConsole = true;
            GlobalOptions.Instance.CliSettings.IsCliExecution = true;
            var switches = new CliSwitches();
            try
            {
                switches.Parse(args);
                if (switches.IsHelp)
                    return PrintHelp(switches);
                if (ActivationManager.Instance().State == ActivationState.TrialExpired)
                    throw new CliException((int)CliReturnCodes.TrialExpired, "The trial has expired.");
                return Generate(switches);
            }
            catch (CliException e)
            {
                Logger.Error(e.Message);
                System.Console.WriteLine(e.Message);
                return e.Code;
            }
        }

        private static int PrintHelp(CliSwitches switches)
        {
            string title = ProductInfo.Instance.ProductName + " " + ProductInfo.Instance.FormatVersion;
            var codes = CliReturnCodesHelper.GetReturnCodeString();
            int number = 101;
            foreach (var code in CliOutputHelper.ExtractReturnCodes())
                codes[number++] = code.Key + ": " + code.Value;
            if (switches.HelpToHtml.IsApplied)
            {
                using (var writer = new StreamWriter(switches.HelpToHtml.Value))
                    switches.WriteHelpHtml(writer, title, codes);
                return (int)CliReturnCodes.Success;
            }
            System.Console.WriteLine(title);
            switches.WriteHelp(System.Console.Out, ConsoleWidth);
            System.Console.WriteLine();
            System.Console.WriteLine(CliStrings.SwReturnCodes);
            foreach (var code in CliReturnCodesHelper.GetReturnCodeString())
                System.Console.WriteLine("{0,4} - {1}", code.Key, code.Value);
            new CliOutputHelper().PrintReturnCodes(ConsoleWidth);
            return (int)CliReturnCodes.Success;
        }

        private static int ConsoleWidth
        {
            get
            {
                try
                {
                    return System.Console.IsOutputRedirected || System.Console.WindowWidth < 60 ? 100 : System.Console.WindowWidth;
                }
                catch (IOException)
                {
                    return 100;
                }
            }
        }

        private int Generate(CliSwitches switches)
        {
            return (int)CliReturnCodes.Success;
        }

        /// <summary>
        /// Reads a database's schema for a command-line run
        /// </summary>
        public static Scripting SetScripter(SqlConnection connection)
        {
            var scripter = new Scripting();
            scripter.Init(connection);
            scripter.FormatProvider.Options.Load.UncheckAll();
            scripter.FormatProvider.Options.Load[SqlObjClass.Tables] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Default] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Based] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Edge] = true;
            scripter.FormatProvider.Options.Load[SqlObjClass.Node] = true;
            scripter.Reload();
            return scripter;
        }

        /// <summary>
        /// Loads an opened project's tables for a command-line run
        /// </summary>
        public static void LoadProjectFromCli(string connectionString)
        {
        }
    }
}
