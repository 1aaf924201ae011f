/*
 * Keeps one lazily created Log instance that filters messages by level, stores every message that
 * passes in LogList and raises onLog for it. Both static d overloads go through the instance's _d,
 * and a message logged without a level counts as a warning.
 */
using System;
using System.Collections.Generic;

namespace SelsaRen.DataGenerator.Logging
{
    /// <summary>
    /// for logging mostly for debugging
    /// </summary>
    public class Log
    {
        private static Log instance;

        private List<LogEventArgs> _logList;
        public LogLevel LogLevel { get; set; }

        public event EventHandler<LogEventArgs> onLog;

        public List<LogEventArgs> LogList
        {
            get { return _logList; }
            private set { _logList = value; }
        }

        public static Log Logger
        {
            get
            {
                if (instance == null)
                    instance = new Log();
                return instance;
            }
        }

        private Log()
        {
            LogLevel = LogLevel.Info;
            LogList = new List<LogEventArgs>();
        }

        private void _d(string s, LogLevel level, Exception ex = null)
        {
            // Passes only levels whose enum value is at most the current LogLevel, which starts at
            // Info.
            if (level <= LogLevel)
            {
                LogEventArgs eventArgs = new LogEventArgs(s, level, ex, null, null);
                LogList.Add(eventArgs);
                onLog?.Invoke(this, eventArgs);
            }
        }

        public static void d(string msg)
        {
            Logger._d(msg, LogLevel.Warning);
        }

        public static void d(string msg, LogLevel level, Exception ex = null)
        {
            Logger._d(msg, level, ex);
        }
    }
}
