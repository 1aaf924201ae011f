/*
 * Checks start-up behaviour from the outside: switch parsing in CliSwitches, the trial clock that
 * ActivationManager keeps in a file, the exit code of a real process whose trial is over, the
 * folders created on a first start, and options saved and read back through the private
 * InitializeOptions. The process tests run the built executable under mono and point XDG_DATA_HOME
 * (and HOME) at new temporary folders, so no earlier state is found. The options test changes the
 * process-wide data home and GlobalOptions.Instance, and restores both in finally.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using SelsaRen.Activation;
using SelsaRen.Common.Cli;
using SelsaRen.DataGenerator;
using SelsaRen.Generate.Console;
using SelsaRen.Generate.UI.Cli;
using SelsaRen.Generate.ViewModel.Common;
using Xunit;

namespace SelsaRen.Tests.Generate
{
    /// <summary>
    /// The program's start: the switches, the trial and the options kept between starts
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Parses the arguments with a new CliSwitches, expects a CliException and returns its Code
        /// so callers can compare it with a CliReturnCodes value; if no exception is thrown,
        /// Assert.Throws fails the test.
        /// </summary>
        private static int ParseError(params string[] args)
        {
            var e = Assert.Throws<CliException>(() => new CliSwitches().Parse(args));
            return e.Code;
        }

        [Fact]
        public void Switches_take_names_aliases_typed_values_and_defaults()
        {
            var switches = new CliSwitches();
            // Mixes the / and - prefixes, the short alias -d, a list split on both ',' and ';',
            // and an upper-case switch given with no value.
            switches.Parse(new[] { "/server:db1", "-d:Shop", "/rows:250", "/inc:dbo.A,dbo.B;dbo.C", "/oe:a,dt", "/UNIQUE" });

            Assert.Equal("db1", switches.ServerName.Value);
            Assert.Equal("Shop", switches.Database.Value);
            Assert.Equal(250, switches.RowCount.Value);
            Assert.Equal(new[] { "dbo.A", "dbo.B", "dbo.C" }, switches.Include.Value);
            // The two items of /oe:a,dt are expected to combine into one value whose integer form
            // is 3.
            Assert.Equal(3, Convert.ToInt32(switches.OutputElements.Value));
            Assert.True(switches.Unique.IsApplied);
            Assert.False(switches.Shuffle.IsApplied);
            // A CliSwitches that has parsed nothing reports the defaults: server (local) and an
            // output-element value of 24.
            Assert.Equal("(local)", new CliSwitches().ServerName.Value);
            Assert.Equal(24, Convert.ToInt32(new CliSwitches().OutputElements.Value));
        }

        [Fact]
        public void Malformed_switches_give_their_return_codes()
        {
            // An unknown switch and a bare word without a prefix are both invalid switches.
            Assert.Equal((int)CliReturnCodes.InvalidSwitch, ParseError("/nosuch:1"));
            Assert.Equal((int)CliReturnCodes.InvalidSwitch, ParseError("script.sql"));
            // Both a switch with no value and one with nothing after the colon count as missing
            // arguments.
            Assert.Equal((int)CliReturnCodes.MissingArgument, ParseError("/rows"));
            Assert.Equal((int)CliReturnCodes.MissingArgument, ParseError("/server:"));
            Assert.Equal((int)CliReturnCodes.InvalidValue, ParseError("/rows:many"));
            Assert.Equal((int)CliReturnCodes.InvalidValue, ParseError("/oe:a,nosuch"));
            Assert.Equal((int)CliReturnCodes.InvalidValue, ParseError("/clear:yes"));
            // /r and /rows name the same switch, so giving both is a duplicate even though they
            // are spelled differently.
            Assert.Equal((int)CliReturnCodes.DuplicatedSwitches, ParseError("/r:1", "/rows:2"));
        }

        [Fact]
        public void Trial_counts_from_the_first_start_and_refuses_keys()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "trial");
            var now = new DateTime(2026, 1, 1, 10, 0, 0);
            // The clock is a lambda that captures now, so changing now moves the time seen by
            // every manager built with it.
            var first = new ActivationManager(file, () => now);
            Assert.Equal(ActivationState.Trial, first.State);
            Assert.Equal(ActivationManager.TrialDays, first.TrialDaysLeft);

            now = now.AddDays(10);
            var later = new ActivationManager(file, () => now);
            // A later manager reads the first start from the same file, so ten days on it reports
            // 4 days left, and at day 14 it reports TrialExpired.
            Assert.Equal(4, later.TrialDaysLeft);
            string message;
            Assert.False(later.Activate("AAAA-BBBB-CCCC-DDDD", out message));
            Assert.NotEmpty(message);

            now = now.AddDays(4);
            Assert.Equal(ActivationState.TrialExpired, new ActivationManager(file, () => now).State);

            // A first-start stamp 30 days in the future, written in round-trip format, is expected
            // to be read back as now, not as the later stamp.
            File.WriteAllText(file, now.AddDays(30).ToString("o", CultureInfo.InvariantCulture));
            var future = new ActivationManager(file, () => now);
            Assert.Equal(now, future.FirstStart);
        }

        [Fact]
        public void Command_line_ends_with_TrialExpired_when_the_trial_is_over()
        {
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string trial = Path.Combine(data, "SelsaRen", "SelsaRen Generate", "trial");
            Directory.CreateDirectory(Path.GetDirectoryName(trial));
            // The trial file, placed where the program looks under the data home, records a first
            // start 30 days ago.
            File.WriteAllText(trial, DateTime.Now.AddDays(-30).ToString("o", CultureInfo.InvariantCulture));

            var start = new ProcessStartInfo("mono", "SelsaRen.Generate.exe /sp:none.sql /ot:sql")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["XDG_DATA_HOME"] = data;
            using (var program = Process.Start(start))
            {
                // Reads all the output before waiting, so the child process cannot block on a full
                // output pipe.
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                Assert.Equal((int)CliReturnCodes.TrialExpired, program.ExitCode);
                Assert.Contains("trial", output, StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void First_start_on_a_new_home_makes_the_folders_the_options_point_at()
        {
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // /? only asks for help, yet the start is expected to create the User defined folder
            // under HOME rather than under the data home.
            var start = new ProcessStartInfo("mono", "SelsaRen.Generate.exe /?")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, "data");
            using (var program = Process.Start(start))
            {
                program.StandardOutput.ReadToEnd();
                program.WaitForExit();
            }
            Assert.True(Directory.Exists(Path.Combine(home, "SelsaRen", "SelsaRen Generate", "User defined")));
        }

        [Fact]
        public void Options_saved_on_closing_are_read_at_the_next_start()
        {
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            try
            {
                // InitializeOptions is private and static on SelsaRen.Generate.Program, so it is
                // found and invoked through reflection.
                MethodInfo initialize = typeof(CliSwitches).Assembly.GetType("SelsaRen.Generate.Program")
                    .GetMethod("InitializeOptions", BindingFlags.NonPublic | BindingFlags.Static);
                // With new options and no saved file, the defaults come from InitializeOptions
                // alone: delimiter ',' and batch size 500.
                GlobalOptions.Instance = new GlobalOptions();
                initialize.Invoke(null, null);
                Assert.Equal(',', GlobalOptions.Instance.CsvOptions.Delimiter);
                Assert.Equal(500, GlobalOptions.Instance.ScriptOptions.BatchSize);

                GlobalOptions.Instance.CsvOptions.Delimiter = ';';
                GlobalOptions.Instance.ScriptOptions.BatchSize = 42;
                GlobalOptions.Instance.MainGridColumnVisibility.Triggers = false;
                // The local app directory may not exist yet in the new data home, so it is created
                // before the options are written to OptionsDeployPath.
                Directory.CreateDirectory(GenerateCommon.Instance.GenerateLocalAppDirectory);
                GenerateCommon.Instance.SerializeObject(GlobalOptions.Instance, GenerateCommon.Instance.OptionsDeployPath);

                // New options again, so the values checked next can come only from the saved file.
                GlobalOptions.Instance = new GlobalOptions();
                initialize.Invoke(null, null);
                Assert.Equal(';', GlobalOptions.Instance.CsvOptions.Delimiter);
                Assert.Equal(42, GlobalOptions.Instance.ScriptOptions.BatchSize);
                Assert.False(GlobalOptions.Instance.MainGridColumnVisibility.Triggers);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                GlobalOptions.Instance = new GlobalOptions();
            }
        }
    }
}
