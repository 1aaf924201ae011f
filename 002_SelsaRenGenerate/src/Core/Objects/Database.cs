/*
 * Holds database-level generation settings, shared through a lazily created instance that a loaded
 * project can replace through its setter. The constructor seeds eight settings from the global
 * database options, and SetValuesFromProject copies the same eight from another Database. Tables,
 * Control and Inherit are left as they are by that copy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.Generate.Core.Objects
{
    /// <summary>
    /// The database's generation settings, which its tables take unless they have their own; kept in projects
    /// </summary>
    public class Database
    {
        private static Database s_instance;

        public Database()
        {
            DatabaseOptions options = GlobalOptions.Instance.DatabaseOptions;
            // With no global database options, the settings keep their type defaults: 0 rows, 0
            // percent, false flags and a null InvalidData.
            if (options != null)
            {
                RowCount = options.NumberOfRows;
                AllowNull = options.AllowNull;
                PercentageOfNull = options.PercentageOfNull;
                ClearData = options.ClearData;
                InvalidData = options.OnError;
                Loop = options.Loop;
                Shuffle = options.Shuffle;
                Unique = options.Unique;
            }
            // Tables starts as an empty list whether or not global options exist.
            Tables = new List<Table>();
        }

        [XmlIgnore]
        public static Database Instance
        {
            // The first read builds the instance, so it takes the global options as they are at
            // that moment; later changes to those options don't reach an instance that already
            // exists.
            get { return s_instance ?? (s_instance = new Database()); }
            set { s_instance = value; }
        }

        public int RowCount { get; set; }

        public bool AllowNull { get; set; }

        public int PercentageOfNull { get; set; }

        public bool ClearData { get; set; }

        public string InvalidData { get; set; }

        public bool Loop { get; set; }

        public bool Shuffle { get; set; }

        public bool Unique { get; set; }

        [Browsable(false)]
        public List<Table> Tables { get; set; }

        /// <summary>
        /// The settings pane of the database, once shown
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public Control Control { get; set; }

        /// <summary>
        /// The table whose settings the database passes on, while it does
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public Table Inherit { get; set; }

        public void SetValuesFromProject(Database database)
        {
            // A null source leaves every current value unchanged.
            if (database == null)
                return;
            // Copying values keeps this object, and with it Tables, Control and Inherit, rather
            // than swapping in the project's object.
            RowCount = database.RowCount;
            AllowNull = database.AllowNull;
            PercentageOfNull = database.PercentageOfNull;
            ClearData = database.ClearData;
            InvalidData = database.InvalidData;
            Loop = database.Loop;
            Shuffle = database.Shuffle;
            Unique = database.Unique;
        }
    }
}
