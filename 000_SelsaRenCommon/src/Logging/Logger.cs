/*
 * Appends timestamped lines to one log file, but only while Level is File; every public method
 * passes through Write. A single lock serializes the size check and the append. A file larger than
 * MaxLogSize is deleted before the next line, which then starts a new file.
 */
using System;
using System.Globalization;
using System.IO;

namespace SelsaRen.Common.Logging
{
    public enum LoggingLevel
    {
        Off,
        File
    }

    /// <summary>
    /// Writes the application's log file (LogFolder/LogFileName) when Level is File; a full file is started anew
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Serializes writes between threads of this process only.
        /// </summary>
        private static readonly object s_lock = new object();

        static Logger()
        {
            Level = LoggingLevel.Off;
            LogFolder = Path.GetTempPath();
            LogFileName = "SelsaRen.log";
            // 10485760 bytes is 10 × 1024 × 1024. The size is checked only before a write, so the
            // file can exceed the limit by one line.
            MaxLogSize = 10485760;
        }

        public static LoggingLevel Level { get; set; }

        public static string LogFolder { get; set; }

        public static string LogFileName { get; set; }

        public static long MaxLogSize { get; set; }

        public static void Info(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            Write("WARNING", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        public static void Exception(Exception exception)
        {
            // The exception is passed as an argument, not as the format, so braces in its text
            // cannot break string.Format.
            Write("EXCEPTION", "{0}", new object[] { exception });
        }

        private static void Write(string kind, string format, object[] args)
        {
            if (Level != LoggingLevel.File)
                return;
            // Without arguments the format is written as is, so literal braces in a plain message
            // do not throw.
            string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            lock (s_lock)
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(LogFolder);
                string path = Path.Combine(LogFolder, LogFileName);
                if (File.Exists(path) && new FileInfo(path).Length > MaxLogSize)
                    File.Delete(path);
                // The timestamp uses local time.
                File.AppendAllText(path, string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, kind, text, Environment.NewLine));
            }
        }
    }
}
