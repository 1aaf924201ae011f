using SelsaRen.Common.Misc;
using SelsaRen.Common.Scripting;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Column = SelsaRen.DataGenerator.Objects.Column;
using GenerateProject = SelsaRen.Generate.Core.ProjectsManagement.GenerateProject;

namespace SelsaRen.Generate.ViewModel.Common
{
    /// <summary>
    /// Main code for the Generate
    /// </summary>
    public class GenerateCommon
    {
        /// <summary>
        /// Relative subfolder "SelsaRen\SelsaRen Generate", combined with either the documents root
        /// or the local application data root.
        /// </summary>
        private static readonly string GENERATE_SUBFOLDER = Path.Combine("SelsaRen", "SelsaRen Generate");

        /// <summary>
        /// Gets a value indicating whether this instance is loaded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loaded; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoaded
        {
            get { return m_isLoaded; }

            // ContentChanged fires before the field is assigned, so handlers still see the
            // previous value. It also fires when the value is unchanged. The other setters follow
            // the same order.
            set
            {
                ContentChanged();
                m_isLoaded = value;
            }
        }

        /// <summary>
        /// Path of the folder that stores log files
        /// </summary>
        public string LogFolder { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine(GENERATE_SUBFOLDER, "Log"));

        /// <summary>
        /// Starts equal to MyDocumentsFolder but can be reassigned. MyDocumentsFolder and
        /// DefaultExportFolder always recompute from the documents root and ignore any
        /// reassignment.
        /// </summary>
        private string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GENERATE_SUBFOLDER);

        /// <summary>
        /// Product folder in the users MyDocuments
        /// </summary>
        public string ProductFolderInMyDocuments
        {
            get => path;

            set
            {
                ContentChanged();
                path = value;
            }
        }

        /// <summary>
        /// Folder of the users MyDocuments
        /// </summary>
        public string MyDocumentsFolder
        {
            get => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GENERATE_SUBFOLDER);
        }

        /// <summary>
        /// The default export folder path
        /// </summary>
        public string DefaultExportFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GENERATE_SUBFOLDER);
            }
        }

        /// <summary>
        /// Product folder name
        /// </summary>
        private string ProductFolderName
        {
            get
            {
                return GENERATE_SUBFOLDER;
            }
        }

        /// <summary>
        /// Project folder located in the local ApplicationData folder
        /// </summary>
        public string GenerateLocalAppDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductFolderName);
            }
        }

        /// <summary>
        /// Path of the file that stores last session settings
        /// </summary>
        public string LastSessionSettingsPath
        {
            get { return Path.Combine(GenerateLocalAppDirectory, "LastSessionSettings.xml"); }
        }

        /// <summary>
        /// Path of the file that stores options
        /// </summary>
        public string OptionsDeployPath
        {
            get
            {
                return Path.Combine(GenerateLocalAppDirectory, "Options.xml");
            }
        }

        /// <summary>
        /// Path of the file that stores defaults
        /// </summary>
        public string DefaultsDeployPath
        {
            get { return Path.Combine(GenerateLocalAppDirectory, "Defaults.xml"); }
        }

        /// <summary>
        /// Path of the file that stores recent files
        /// </summary>
        public string RecentFilesDeployPath
        {
            get { return Path.Combine(GenerateLocalAppDirectory, "RecentFiles.xml"); }
        }

        /// <summary>
        /// Path to MyDefaults.xml
        /// </summary>
        public string MyDefaultsPath
        {
            get { return Path.Combine(GenerateLocalAppDirectory, "MyDefaults.xml"); }
        }

        /// <summary>
        /// Path of the file that stores aliases
        /// </summary>
        public string AliasFileDeployPath
        {
            get { return Path.Combine(GenerateLocalAppDirectory, "Aliases.xml"); }
        }

        private string m_lastUserDefined = string.Empty;
        public string LastUserDefinedPath
        {
            get
            {
                // A null or empty stored path falls back to the singleton's user-defined folder.
                if (!string.IsNullOrEmpty(m_lastUserDefined))
                    return m_lastUserDefined;

                return Instance.UserDefinedDefaultPath;
            }
            set
            {
                m_lastUserDefined = value;
            }
        }

        public string UserDefinedDefaultPath
        {
            // Follows ProductFolderInMyDocuments, so reassigning that folder moves this one too.
            get { return Path.Combine(ProductFolderInMyDocuments, "User defined"); }
        }

        /// <summary>
        /// Gets or sets the select column.
        /// </summary>
        /// <value>
        /// The select column.
        /// </value>
        public Column SelectedColumn
        {
            get { return m_selectedColumn; }
            set
            {
                ContentChanged();
                m_selectedColumn = value;
            }
        }

        /// <summary>
        /// Gets or sets the select table.
        /// </summary>
        /// <value>
        /// The select table.
        /// </value>
        public Table Table
        {
            get { return m_table; }
            set
            {
                // Assigning null clears the table without raising ContentChanged or rebuilding the
                // dependency pane.
                if (value != null)
                {
                    ContentChanged();
                    // Test data is regenerated only when a different table is assigned. The
                    // dependency pane is rebuilt even when the same table is assigned again.
                    if (m_table != value)
                    {
                        m_table = value;
                        Core.GeneratingData.TestData.Instance.Generate(m_table);
                    }

                    RefreshDependentObjectsPane(m_table);
                }
                else
                {
                    m_table = null;
                }
            }
        }

        /// <summary>
        /// The table name from the SSMS variable.
        /// </summary>
        public string TableNameFromSsms { get; set; }

        /// <summary>
        /// Schema.Table.Column
        /// </summary>
        public string SchemaTableColumn
        {
            get
            {
                return string.Format("{0}.{1}", SchemaTableName, SelectedColumn);
            }
        }

        /// <summary>
        /// Schema.Table
        /// </summary>
        public string SchemaTableName
        {
            get
            {
                // Requires Table to be set. The owner serves as the schema, e.g. owner dbo and
                // name Orders give "dbo.Orders".
                return string.Format("{0}.{1}", Table.BaseTable.Owner, Table.BaseTable.Name);
            }
        }

        /// <summary>
        /// Is the add-in is launched.
        /// </summary>
        public bool IsFromAddin { get; set; }

        /// <summary>
        /// Was the table populated from the add-in.
        /// </summary>
        public bool IsTableSpecifiedInAddin { get; set; }

        /// <summary>
        /// Connection form type.
        /// </summary>
        public ConnectionFormType ConnectionFormType
        {
            get { return m_connectionFormType; }
            set
            {
                ContentChanged();
                m_connectionFormType = value;
            }
        }

        /// <summary>
        /// Is Project?
        /// </summary>
        public bool IsProject
        {
            get { return m_isProject; }
            set
            {
                ContentChanged();
                m_isProject = value;
            }
        }

        /// <summary>
        /// Gets the title bar.
        /// </summary>
        /// <value>
        /// The title bar.
        /// </value>
        public string Title
        {
            get
            {
                // A project with no path shows "*" in place of the file name, e.g. "* - " followed
                // by the product name.
                string projectFileName = string.IsNullOrEmpty(ProjectFileName) ? "*" : ProjectFileName;
                return String.Format("{0} - {1}", projectFileName, ProductName);
            }
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        /// <returns></returns>
        public string ProductName
        {
            get
            {
                return ProductInfo.Instance.ProductName;
            }
        }

        /// <summary>
        /// Gets the name of the product name no space.
        /// </summary>
        /// <value>
        /// The name of the product name no space.
        /// </value>
        public string ProductNameNoSpace
        {
            get
            {
                return SelsaRenProductId.Generate.ProductNameNoSpace();
            }
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public DataGeneratorProject Data
        {
            get
            {
                return m_dataGeneratorProject;
            }
            set
            {
                ContentChanged();
                m_dataGeneratorProject = value;
            }
        }

        /// <summary>
        /// Gets or sets the select tables.
        /// </summary>
        /// <value>
        /// The select tables.
        /// </value>
        public List<Table> Tables
        {
            get { return m_tablesList; }
            set
            {
                ContentChanged();
                m_tablesList = value;
            }
        }

        /// <summary>
        /// Table list that has no rows to insert.
        /// </summary>
        public List<Table> EmptyTables { get; set; } = new List<Table>();

        /// <summary>
        /// Gets or sets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        public string DatabaseName
        {
            get { return m_databaseName; }
            set
            {
                ContentChanged();
                m_databaseName = value;
            }
        }

        /// <summary>
        /// Gets or sets the last session.
        /// </summary>
        /// <value>
        /// The last session.
        /// </value>
        public Core.LastSessionSettings LastSession { get; set; }

        /// <summary>
        /// Is the form called from search from.
        /// </summary>
        public bool IsFromSearch
        {
            get { return m_isFromSearch; }

            set
            {
                ContentChanged();
                m_isFromSearch = value;
            }
        }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>
        /// The project.
        /// </value>
        public GenerateProject Project
        {
            get { return m_project; }
            set
            {
                ContentChanged();
                m_project = value;
            }
        }

        /// <summary>
        /// Gets or sets the full path of the project.
        /// </summary>
        /// <value>
        /// The full path of the project.
        /// </value>
        public string ProjectFullPath
        {
            get { return m_projectFullPath; }
            set
            {
                ContentChanged();
                m_projectFullPath = value;
            }
        }

        /// <summary>
        /// Gets the name of the project file.
        /// </summary>
        /// <value>
        /// The name of the project file.
        /// </value>
        public string ProjectFileName
        {
            get
            {
                // A null path gives null, which Title treats as an unsaved project.
                return Path.GetFileName(ProjectFullPath);
            }
        }
        //Singleton
        private static GenerateCommon s_instance;
        private ConnectionFormType m_connectionFormType;
        private string m_databaseName;
        private DataGeneratorProject m_dataGeneratorProject;
        private AxDependencyCheckerDx m_dependencyViewer;
        private bool m_isFromSearch;
        private bool m_isLoaded = false;
        private bool m_isProject;
        private GenerateProject m_project;
        private string m_projectFullPath;
        private Column m_selectedColumn;
        private Table m_table;
        private List<Table> m_tablesList;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateCommon"/> class.
        /// </summary>
        public GenerateCommon()
        {
            // Every construction replaces the shared instance, so the most recently created
            // GenerateCommon is the one Instance returns.
            s_instance = this;
            Project = new GenerateProject();
        }

        /// <summary>
        /// Gets the <see cref="GenerateCommon"/> instance. Created once.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static GenerateCommon Instance
        {
            // The first access constructs an instance, which registers itself in the constructor.
            // Later accesses return that same instance.
            get { return s_instance ?? new GenerateCommon(); }
        }

        /// <summary>
        /// Event for setting settings from the OptionsForm to the AxdatabaseGenerationSettingsUC
        /// Includes settings:
        /// 1. Limit string length to column size.
        /// 2. Ignore data on Foreign Key tables
        /// </summary>
        public event EventHandler OnOptionsFormClosed;

        public void ApplySettingsFromOptionsFormToDatabaseView()
        {
            // ContentChanged is raised only when some handler received the options. With no
            // subscribers, nothing fires.
            if (OnOptionsFormClosed != null)
            {
                OnOptionsFormClosed(this, EventArgs.Empty);
                ContentChanged();
            }
        }

        /// <summary>
        /// Deserializes the object.
        /// </summary>
        /// <param name="objectToDeserialize">The object to deserialize.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public object DeserializeObject(object objectToDeserialize, string path)
        {
            if (File.Exists(path))
            {
                StreamReader reader = null;
                // If reading or parsing fails, the error is swallowed and a plain object is
                // returned. Null is returned only when the file does not exist.
                object readObject = new object();
                try
                {
                    // The serializer type comes from the runtime type of the passed object, which
                    // serves only as a type template.
                    XmlSerializer xmlTestDataSerializer = new XmlSerializer(objectToDeserialize.GetType());
                    reader = new StreamReader(path);
                    readObject = xmlTestDataSerializer.Deserialize(reader);
                }
                catch { }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }

                return readObject;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the server and database.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns></returns>
        public Tuple<string, string> GetServerAndDbName(string connectionString)
        {
            try
            {
                // An unparsable connection string yields two empty strings instead of an
                // exception.
                var con = new System.Data.SqlClient.SqlConnectionStringBuilder { ConnectionString = connectionString };
                var serverName = con.DataSource;
                var databaseName = con.InitialCatalog;

                return new Tuple<string, string>(serverName, databaseName);
            }
            catch
            {
                return new Tuple<string, string>("", "");
            }
        }

        public string GetTableNameGroupCaptionWithWarning(string rowCaption)
        {
            // A caption such as "dbo.Orders - Warning: ..." is cut at the marker, and trailing
            // spaces are trimmed, leaving "dbo.Orders".
            if (rowCaption.Contains(" - Warning: "))
            {
                return rowCaption.Split(new string[] { "- Warning: " }, StringSplitOptions.None)[0].TrimEnd();
            }

            return rowCaption;
        }

        /// <summary>
        /// Occurs when [on content changed].
        /// </summary>
        public event EventHandler OnContentChanged;

        /// <summary>
        /// Refreshes the dependent objects pane.
        /// </summary>
        /// <param name="table"></param>
        public void RefreshDependentObjectsPane(Table table)
        {
            // The first child of the dependency panel must exist. Its children are replaced by a
            // single viewer, so Controls[0] refers to that viewer afterwards. The table may be
            // null.
            MainForm.Instance.DependencyPanel.Controls[0].Controls.Clear();
            //Show dependency with Table as a source.
            m_dependencyViewer = new AxDependencyCheckerDx(table);
            MainForm.Instance.DependencyPanel.Controls[0].Controls.Add(m_dependencyViewer);
            MainForm.Instance.DependencyPanel.Controls[0].Controls[0].Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="objectToSerialize">The object to serialize.</param>
        /// <param name="path">The path.</param>
        public void SerializeObject(object objectToSerialize, string path, bool append = false)
        {
            StreamWriter reader = null;
            try
            {
                // With append false, an existing file is truncated. This happens even when the
                // object is null, which leaves the file empty.
                reader = new StreamWriter(path, append);
                if (objectToSerialize != null)
                {
                    XmlSerializer xmlTestDataSerializer = new XmlSerializer(objectToSerialize.GetType());
                    xmlTestDataSerializer.Serialize(reader, objectToSerialize);
                }
            }
            catch (Exception ex)
            {
                // XmlSerializer wraps the underlying cause in InnerException, so that message is
                // shown when it is present.
                if (ex.InnerException != null)
                    MetroMessage.Warning(MainForm.Instance, ex.InnerException.Message, MessageBoxButtons.OK);
                else
                    MetroMessage.Warning(MainForm.Instance, ex.Message, MessageBoxButtons.OK);

                return;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Sets the current column.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="columnName">Name of the column.</param>
        public Column SetCurrentColumn(Table table, string columnName)
        {
            // ContentChanged fires before the lookup, even when no column matches.
            ContentChanged();

            // The match is exact and case-sensitive. The result is null when no generator column
            // has that name.
            return table.Generator.Columns
                .Where(c => c.BaseColumn.Name.Equals(columnName))
                .Select(c => c).FirstOrDefault();
        }

        /// <summary>
        /// Called when [content changed].
        /// </summary>
        protected virtual void ContentChanged()
        {
            OnContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
