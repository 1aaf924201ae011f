/*
 * Carries one log entry as read-only values set once by the constructor: its message, level,
 * optional exception, table and column. Log creates these with no table or column, keeps them in
 * its list and hands them to onLog subscribers.
 */
using SelsaRen.DataGenerator.Objects;
using System;
using System.Xml.Serialization;

namespace SelsaRen.DataGenerator.Logging
{
    [Serializable]
    public class LogEventArgs : EventArgs
    {
        private readonly String msg;
        private readonly LogLevel level;
        private readonly Exception exception;
        private readonly Column column;
        private readonly Table table;

        /// <summary>
        /// Leaves every field at its default; XmlSerializer needs a public parameterless
        /// constructor.
        /// </summary>
        public LogEventArgs() { }

        public LogEventArgs(String _msg, LogLevel _level, Exception _exception, Table _table) : this(_msg, _level, _exception, _table, null) { }

        public LogEventArgs(String _msg, LogLevel _level, Exception _exception, Table _table, Column _column)
        {
            msg = _msg;
            level = _level;
            exception = _exception;
            table = _table;
            column = _column;
        }

        public String Msg
        {
            get { return msg; }
        }

        public LogLevel Level
        {
            get { return level; }
        }

        /// <summary>
        /// Kept out of XML serialization of the entry.
        /// </summary>
        [XmlIgnore]
        public Exception InnerException
        {
            get { return exception; }
        }

        public Column Column
        {
            get { return column; }
        }

        public Table Table
        {
            get { return table; }
        }
    }
}
