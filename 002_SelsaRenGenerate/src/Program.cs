/*
 * Starts the data generator either as a command-line tool or as the Windows Forms application,
 * choosing which from the startup arguments. Main sets up logging, the exception handlers, saved
 * options and telemetry, then reads the arguments. A leading "addin" builds a SQL Server
 * connection from the following arguments and stays in the UI. Any other argument except the
 * logging switch switches to command-line processing through RunCli. Unhandled and thread
 * exceptions go to DisplayException, which logs them rather than showing dialogs. The exit code is
 * 0 on success and 1 when the trial notice is declined or an exception escapes; in command-line
 * mode it is the processor's code.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Activation;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Options;
using SelsaRen.Generate.Console;
using SelsaRen.Generate.UI.Cli;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Generate.Core.Objects;
using SelsaRen.Generate.Core.ProjectManagement;
using SelsaRen.Generals.UI.Cli;
using SelsaRen.Common.Cli;
using SelsaRen.Common.Misc;
using SelsaRen.Updater;
using DevExpress.LookAndFeel;
using SelsaRen.Common.ReactiveTelemetry;

namespace SelsaRen.Generate
{
    static class Program
    {
        #region Fields & Constants

        /// <summary>
        /// Used to ensure only one instance is running
        /// </summary>
        public const string APPLICATION_MUTEX = "GenerateMutex";

        /// <summary>
        /// Collects command-line summary output; RunCli attaches console printing to it only for
        /// help requests.
        /// </summary>
        private static readonly CliOutputHelper s_outputRc = new CliOutputHelper();
        /// <summary>
        /// Requests initial ownership of the named system-wide mutex when the static fields are
        /// initialized.
        /// </summary>
        private static readonly Mutex s_installMutex = new Mutex(true, APPLICATION_MUTEX);

        /// <summary>
        /// Set only in add-in mode, from the server and database arguments, and also handed to
        /// ConnectionManager.
        /// </summary>
        public static string ConnString;
        /// <summary>
        /// Holds the raw startup arguments exactly as Main received them.
        /// </summary>
        public static string[] TmpArgs = null;

        #endregion

        #region Static methods

        #region Exception handling
        /// <summary>
        /// Every parameter except the exception is ignored; the error is only logged through
        /// DisplayException.
        /// </summary>
        public static void HandleUnknownError(Exception e, string options, string forum, string collationInfo)
        {
            DisplayException(e);
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // Notified of unknown thread exception.
            // We handle any system-related exceptions here since they are not handled elsewhere.
            DisplayException(e.Exception);
        }

        /// <summary>
        /// Stops telemetry when the Windows Forms application exits; it pairs with
        /// Telemetry.Instance.Start in Main and RunCli.
        /// </summary>
        private static void ApplicationOnApplicationExit(object sender, EventArgs e)
        {
            Telemetry.Instance.Stop();
        }

        private static void CheckForUpdates()
        {
            // File-system and permission errors are shown to the user in a message box, while any
            // other failure is logged and does not stop startup.
            try
            {
                ProductUpdater.CheckForUpdatesAndRenewalAtStartup(
                        null,
                        GlobalOptions.Instance.GeneralOptions, ActivationManager.Instance());
            }
            catch (System.IO.IOException e)
            {
                MetroMessage.Exception(null, e);
            }
            catch (System.UnauthorizedAccessException ex)
            {
                MetroMessage.Exception(null, ex);
            }
            catch (System.Exception e)
            {
                DisplayException(e);
                Logger.Exception(e);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Notified of unhandled app exception.
            // We handle any system-related exceptions here since they are not handled elsewhere.
            Exception currentException = e.ExceptionObject as Exception;

            // ExceptionObject need not derive from Exception when non-CLS code throws, so in that
            // case only its text is shown as a warning.
            if (currentException == null)
            {
                MetroMessage.Warning(null, e.ExceptionObject.ToString(), MessageBoxButtons.OK);
            }
            else
            {
                // A real exception is logged and also reported to telemetry, whereas thread
                // exceptions are only logged.
                DisplayException(currentException);
                Telemetry.Instance.Exception(currentException);
            }    
        }

        private static void DisplayException(Exception e)
        {
	        // An ArgumentOutOfRangeException whose source is the named UI library is dropped
	        // without logging; every other exception is logged.
	        if (e is ArgumentOutOfRangeException && string.Equals(e.Source, "ActiproSoftware.WinUICore.Net20", StringComparison.OrdinalIgnoreCase))
	        {
		        return;
	        }

			// Logging failures are swallowed so that this method can never throw from inside an
			// exception callback.
			try
			{
				//do not show error messages because if message overflow text area main form will be hard to close
				SelsaRen.Common.Logging.Logger.Exception(e);
			}
			catch
			{ }
		}
        #endregion

        private static void InitializeOptions()
        {
            // The "as" cast yields null both when deserialization returns nothing and when it
            // returns an object that is not GlobalOptions; in either case the current instance is
            // kept.
            var loadedOptions = GenerateCommon.Instance.DeserializeObject(GlobalOptions.Instance, GenerateCommon.Instance.OptionsDeployPath) as GlobalOptions;
            GlobalOptions.Instance = loadedOptions ?? GlobalOptions.Instance;

            // General options get defaults whenever they are missing, even if the rest of the
            // saved options loaded.
            if (GlobalOptions.Instance.GeneralOptions == null)
            {
                GlobalOptions.Instance.GeneralOptions = new GeneralOptions { ShowNewProjectDialog = true, ShowActionPlan = true, ShowFilterRow = false, MaxNumberOfRecentFiles = 7, NoStartUpAction = false, ShowPatches = true, CheckForUpdatesAtStartup = true, ShowLastOpenedProject = false };
            }

            // The export, grid, database and script defaults are applied only when no options
            // object was loaded, so a loaded file keeps those sections as deserialized.
            if (loadedOptions == null)
            {
                GlobalOptions.Instance.CsvOptions = new CsvOptions() { Delimiter = ',', ShowColumnHeaders = true };
                GlobalOptions.Instance.JsonOptions = new JsonOptions { ExportAsArray = true };
                GlobalOptions.Instance.ExcelOptions = new ExcelOptions { Author = string.Empty, Header = true, Legal = "Copyright " };

                GlobalOptions.Instance.MainGridColumnVisibility = new MainGridColumnVisibility
                {
                    Keys = true,
                    Defaults = true,
                    Identity = true,
                    DataType = true,
                    Unique = true,
                    Nullable = true,
                    Constraints = true,
                    Triggers = true,
                    Generator = true,
                    Warnings = true
                };

                GlobalOptions.Instance.DatabaseOptions = new DatabaseOptions
                {
	            NumberOfRows = 100,
	            PercentageOfNull = 0,
	            ClearData = false,
	            DisableCheckConstraints = false,
	            DisableDeleteTriggers = false,
	            DisableInsertTriggers = false,
	            Loop = true,
	            OnError = "Stop generation",
	            Shuffle = true,
	            Unique = false,
	            AllowNull = false,
	            UserDefinedFolder = GenerateCommon.Instance.UserDefinedDefaultPath
                };

                GlobalOptions.Instance.ScriptOptions = new ScriptOptions
                {
	            ApplyDateFormat = true,
	            Author = string.Empty,
	            BatchSize = 500,
	            DateFormat = "dd-MMM-yyyy",
	            DisableCheckConstraints = false,
	            DisableDeleteTriggers = false,
	            DisableInsertTriggers = false,
	            IncludeBatching = true,
	            IncludeComments = true,
	            IncludeHeader = true,
	            IncludePrints = true,
	            IncludeTransactionHandling = true,
	            Legal = "Copyright ",
	            NoBatching = false,
	            SetIdentityInsertOn = false,
	            ExportPath = GenerateCommon.Instance.DefaultExportFolder
                };
                // the folders the options point at
                Directory.CreateDirectory(GenerateCommon.Instance.DefaultExportFolder);
                // CreateDirectory does nothing for a folder that already exists, so repeating this
                // on later first-run paths is harmless.
                Directory.CreateDirectory(GenerateCommon.Instance.UserDefinedDefaultPath);
            }

            // CLI settings default to all flags off when absent, whether or not the options file
            // loaded.
            if (GlobalOptions.Instance.CliSettings == null)
            {
	            GlobalOptions.Instance.CliSettings = new CliSettings
	            {
		            FileExists = false,
		            IsCliExecution = false,
		            IsCliForce = false
	            };
            }

            // The skin is applied last, after the steps above have ensured GeneralOptions is
            // non-null.
            UserLookAndFeel.Default.SetSkinStyle(GlobalOptions.Instance.GeneralOptions.Theme);
        }

        #region Main

        [STAThread]
        static int Main(string[] args)
        {
            // Product identity is initialized first because the log line below reads its name and
            // version.
            ProductInfo.Instance.Initialize(SelsaRenProductId.SelsaRenData, null);

            TmpArgs = args;

            Core.ProjectManagement.Logging.InitializeLogging();
            Logger.Info("{0} {1}", ProductInfo.Instance.ProductName, ProductInfo.Instance.FormatVersion);

            // Handlers are registered before options and arguments are processed, so failures from
            // this point on are logged.
            Application.ThreadException += Application_ThreadException;
            Application.ApplicationExit += ApplicationOnApplicationExit;

            // For non-UI threads (including exceptions thrown on non-UI threads)
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            ApplicationOptions.Instance.Load();

            InitializeOptions();

            // Telemetry is initialized only after InitializeOptions, because it needs general
            // options that may have just been defaulted.
            Telemetry.Instance.Initialize(ActivationManager.Instance().State.ToString(), GlobalOptions.Instance.GeneralOptions);

            bool isCliExecution = false;

            if (args != null)
            {
                if (args.Length >= 1)
                {
                    // In add-in mode args[1] is the server and args[2] the database. They are
                    // followed by an optional table name, or by a user name and password and then
                    // an optional table name. The comparison with "addin" is case-sensitive.
                    if (args[0].Equals("addin"))
                    {
                        GenerateCommon.Instance.IsFromAddin = true;

                        // Each assignment also copies the value into ProjectOptions, so the
                        // project settings and the connection string agree.
                        SqlConnectionStringBuilder strConn = new SqlConnectionStringBuilder
                        {
                            DataSource = ProjectOptions.ServerName = args[1],
                            IntegratedSecurity = true,
                            InitialCatalog = ProjectOptions.Database = args[2]
                        };

                        //If we execute from SSMS we provide username and pass
                        if (args.Length > 4)
                        {
                            // With five or more arguments, args[3] and args[4] are the SQL login,
                            // which replaces integrated security.
                            strConn.UserID = ProjectOptions.Username = args[3];
                            strConn.Password = ProjectOptions.Password = args[4];
                            strConn.IntegratedSecurity = false;
                            ProjectOptions.TrustedConnection = false;
                        }

                        ConnString = strConn.ConnectionString;
                        ConnectionManager.Instance.ConnectionString = ConnString;

                        // Example: "addin srv db dbo.Orders" has length 4, so args[3] is the table
                        // and integrated security stays on. "addin srv db usr pwd dbo.Orders" has
                        // length 6 and takes args[5] as the table. Length 5 gives a login and no
                        // table.
                        if (args.Length == 4)
                        {
                            GenerateCommon.Instance.IsTableSpecifiedInAddin = true;
                            GenerateCommon.Instance.TableNameFromSsms = args[3];
                        }
                        else if (args.Length == 6)
                        {
                            GenerateCommon.Instance.IsTableSpecifiedInAddin = true;
                            GenerateCommon.Instance.TableNameFromSsms = args[5];
                        }
                        Logger.Info("Starting app from addin. Server: " + args[1] + ", Database: " + args[2]);
                    }
                    else
                    {
                        // Any argument other than the logging switch selects command-line mode;
                        // the logging switch alone only sets file logging, and the UI still
                        // starts.
                        foreach (string arg in args)
                        {
                            if (CliSwitches.LoggingMode.HasNameAs(arg))
                            {
                                Logger.Level = Common.Logging.LoggingLevel.File;
                            }
                            else
                            {
                                isCliExecution = true;
                            }
                        }
                    }
                }
            }

            try
            {
                // The command-line path skips visual styles, the trial notice, alias loading and
                // the update check.
                if (isCliExecution)
                {
                    var result = RunCli(args);
                    return result;
                }
                else
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Telemetry.Instance.Start(false);
                    if (GenerateCommon.Instance.IsFromAddin)
                    {
                        Telemetry.Instance.FeatureClick("UI", "RunFromAddin", null);
                    }
                    // Declining the trial notice ends the process with exit code 1 before the main
                    // form is created.
                    if (!ActivationUI.ShowTrialNotice(MainForm.Instance, ActivationManager.Instance()))
                    {
                        return 1;
                    }
                    Alias.Load();
                    CheckForUpdates();
                    // Blocks until the main form closes, after which Main returns 0.
                    Application.Run(new MainForm());
                }
            }
            catch (Exception e)
            {
                // Any exception escaping either path is logged and mapped to exit code 1.
                DisplayException(e);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Executes CLI
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static int RunCli(string[] args)
        {
			// Telemetry is started here in command-line mode, whereas Main starts it only for the
			// UI.
			Telemetry.Instance.Start(true);

			// parsing the parameters
			ComConsole.InitializeConsoleMode(args);

            bool customOutput = false;
            // Output redirection or HTML help sends results elsewhere, so console printing stays
            // off; for example "/out:report.txt" sets customOutput and ends the scan.
            foreach (string arg in args)
            {
                if ((arg.StartsWith("/out:")) || (arg.Contains("/out_to")) || (arg.Contains("/hth")) || (arg.Contains("/help_to_html")))
                {
                    customOutput = true;
                    break;
                }
            }

            // showing the output only when needed
            if (!customOutput)
            {
                foreach (string arg in args)
                {
                    if (arg.Contains("/?") || (arg.Contains("/help")))
                    {
                        // For "/?" or "/help", messages printed through s_outputRc are written to
                        // the console with Console.WriteLine.
                        s_outputRc.OnMessagePrint += new CliSummary.MessagePrinter(System.Console.WriteLine);
                    }
                }
            }

            // processing 
            int ret = new GenerateProcessor().Process(args);

            // Console mode is torn down only after the processor has returned its exit code.
            ComConsole.UninitializeConsoleMode();

            return ret;
        }

        #endregion
        #endregion
    }
}
