using System;
using SelsaRen.Common.Cli;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.Console
{
    /// <summary>
    /// Switch for backup
    /// <section name="bu" fullName="backup" description="Back up database" values="N|None;D|Default"/>
    /// </summary>
    class BackupSwitch : CliStringSwitch
    {
        /// <summary>
        /// Creates a new instance of BackupSwitch class
        /// </summary>
        public BackupSwitch() : base("bu", "backup", CliStrings.BackupDatabase)
        {
        }

        /// <summary>
        /// Creates a new instance of BackupSwitch class
        /// </summary>
        /// <param name="shortName">Short name of the switch</param>
        /// <param name="fullName">Full name of the switch</param>
        /// <param name="description">Description of the switch</param>
        /// <param name="defaultValue">Default value of the switch</param>
        /// <param name="allowEmptyValues">Allow empty values or not</param>
        private BackupSwitch(string shortName, string fullName, string description, string defaultValue, bool allowEmptyValues) : base(shortName, fullName, description, defaultValue, allowEmptyValues)
        {
        }

        /// <summary>
        /// Creates a new instance of BackupSwitch class
        /// </summary>
        /// <param name="shortName">Short name of the switch</param>
        /// <param name="fullName">Full name of the switch</param>
        /// <param name="description">Description of the switch</param>
        /// <param name="defaultValue">Default value of the switch</param>
        private BackupSwitch(string shortName, string fullName, string description, string defaultValue) : base(shortName, fullName, description, defaultValue)
        {
        }

        /// <summary>
        /// Creates a new instance of BackupSwitch class
        /// </summary>
        /// <param name="shortName">Short name of the switch</param>
        /// <param name="fullName">Full name of the switch</param>
        /// <param name="description">Description of the switch</param>
        private BackupSwitch(string shortName, string fullName, string description) : base(shortName, fullName, description)
        {
        }

        /// <summary>
        /// Returns the string value of the backup option
        /// </summary>
        public string ValueString
        {
            get
            {
                // Value's own text form; None, Default and BackupPath all derive from this string.
                return Value.ToString();
            }
        }

        /// <summary>
        /// Returns true if the user didn't want to back up the database, false otherwise
        /// </summary>
        public bool None
        {
            get
            {
                // Matches the short or long form from the values list, ignoring case, so "N", "n",
                // "None" and "NONE" all count.
                return ValueString.Equals("n", StringComparison.OrdinalIgnoreCase) ||
                       ValueString.Equals("none", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Returns true if the user wanted to back up the database to the default location, false otherwise
        /// </summary>
        public bool Default
        {
            get
            {
                // Same rule as None: "D", "d", "Default" and "DEFAULT" all count.
                return ValueString.Equals("d", StringComparison.OrdinalIgnoreCase) ||
                       ValueString.Equals("default", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Returns the actual path of backup, or an empty string in case that the default switch is provided
        /// </summary>
        public string BackupPath
        {
            get
            {
                // Any value that isn't the default form is returned unchanged as the path; it is
                // not checked here.
                if (!Default)
                {
                    return ValueString;
                }
                else
                {
                    // An empty string tells the caller to use the default backup location.
                    return string.Empty;
                }
            }
        }
    }
}
