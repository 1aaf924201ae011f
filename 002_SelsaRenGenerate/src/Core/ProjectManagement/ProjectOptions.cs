/*
 * Holds the program's options: connection and generation settings in static fields shared by the
 * whole process, and script-output and recent-file settings held per instance. Instance lazily
 * loads the per-instance settings from Options.xml in the project temporary folder through
 * XmlSerializer, falling back to defaults. SaveOptions writes an object back to that file.
 * XmlSerializer handles only public instance properties, so the static settings move only through
 * the custom Options/Option XML. SaveToXmlString and LoadFromXml build that XML by reflecting over
 * every public property marked with OptionsAttribute. TableSelectionOption serialises the
 * per-table generation settings nested inside it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI;
using SelsaRen.Generate.Core.ProjectsManagement;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.Core.ProjectManagement
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ProjectOptions
    {
        /// <summary>
        /// Written as the version attribute of the custom XML and given to newly created default
        /// options.
        /// </summary>
        private const int VERSION = 1;
        private readonly List<string> m_recentFolders = new List<string>();
        private RecentFileList m_recentProjects;
        /// <summary>
        /// Starts at 20, the same value the property setter uses as its upper cap.
        /// </summary>
        private int m_recentFilesShownCount = 20;
        private int m_versionFormat = 0;
        private bool m_includePrintStatements = true;


        /// <summary>
        /// Cached result of the Instance getter. It stays null until the first access.
        /// </summary>
        private static ProjectOptions s_instance = null;
        /// <summary>
        /// Path of the options file used by LastOptions and SaveOptions. It is built once from
        /// GenerateProject.TemporaryPath when the type is first used.
        /// </summary>
        private static string s_filename = GenerateProject.TemporaryPath + @"\Options.xml";
        private static bool s_isInstant = false;
        private static string s_serverName = string.Empty;
        private static string s_authentication = string.Empty;
        private static string s_username = string.Empty;
        private static string s_password = string.Empty;
        private static bool s_rememberPassword = false;
        private static string s_database = string.Empty;
        private static bool s_trustedConnection = true;
        /// <summary>
        /// Seed, RowCount and ClearData use these m_ statics. TableSeed uses the separate s_seed
        /// below, so the two seeds never share a value.
        /// </summary>
        private static int m_seed = 0;
        private static int m_rowCount = 0;
        private static bool m_clearData = false;
        /// <summary>
        /// LoadFromXml clears and refills these two shared selection objects in place rather than
        /// replacing them.
        /// </summary>
        private static ObjectsSelectionOptions s_objectsSelection = new ObjectsSelectionOptions();
        private static TableSelectionOption s_tablesSelection = new TableSelectionOption();
        private static string s_invalidData = string.Empty;
        private static int s_numberOfRows = 0;
        private static bool s_tableClearData = false;
        private static int s_seed = 0;
        private static bool s_Unique = false;
        private static bool s_allowNull = false;
        private static int s_percNull = 0;
        private static bool s_shuffle = false;
        private static bool s_loop = false;
        /// <summary>
        /// Created during static initialisation, after the fields above, as a plain instance that
        /// has only its field initial values. SetDefaults is not called on it.
        /// </summary>
        private static ProjectOptions s_defaultOptions = new ProjectOptions();

        private bool m_scriptPrint = true;
        private bool m_scriptComments = true;
        private bool m_includeHeader;
        private bool m_includeAuthor;
        /// <summary>
        /// Initial author and legal texts come from GuiStrings resources.
        /// </summary>
        private string m_author = GuiStrings.PackageAuthorTag;
        private bool m_includeLegal;
        private string m_legal = GuiStrings.PackageLegalTagInsert;
        private bool m_includeDateAndTime;
        private string m_outputElements = "Default";

        /// <summary>
        /// Instance property contains program options
        /// </summary>
        public static ProjectOptions Instance
        {
            // The first access loads options through LastOptions and caches them, and later calls
            // return the same object. Any failure while loading the file into the local document
            // is swallowed.
            get
            {
                if(s_instance == null)
                {
                    s_instance = LastOptions;

                    XmlDocument doc = new XmlDocument();

                    try
                    {
                        doc.Load(s_filename);
                    }
                    catch
                    {
                    }
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Reads the options.
        /// </summary>
        public static ProjectOptions LastOptions
        {
            // Reads the file again on every call, with no caching. A missing file, or one that
            // CreateFromFile cannot deserialise (it then returns null), yields new options with
            // SetDefaults applied and VersionFormat set to 1.
            get
            {
                ProjectOptions options = null;
                if(File.Exists(s_filename))
                {
                    object obj = CreateFromFile(typeof(ProjectOptions), s_filename);
                    if(obj != null)
                    {
                        options = (ProjectOptions) obj;
                    }
                }
                if(options == null)
                {
                    options = new ProjectOptions();
                    options.SetDefaults();
                    options.VersionFormat = VERSION;
                }
                return options;
            }
        }

        /// <summary>
        /// SaveToXmlString and LoadFromXml find marked static properties by reflection. The
        /// attribute's name, not the property name, is the id written out and matched on load,
        /// compared without regard to case.
        /// </summary>
        [OptionsAttribute("IsInstant")]
        public static bool IsInstant 
        { 
            get
            {
                return s_isInstant;
            }
            set
            {
                s_isInstant = value;
            }
        }

        [OptionsAttribute("ServerName")]
        public static string ServerName 
        { 
            get
            {
                return s_serverName;
            }
            set
            {
                s_serverName = value;
            }
        }

        [OptionsAttribute("Authentication")]
        public static string Authentication 
        { 
            get
            {
                return s_authentication;
            }
            set
            {
                s_authentication = value;
            }
        }

        [OptionsAttribute("Username")]
        public static string Username 
        { 
            get
            {
                return s_username;
            }
            set
            {
                s_username = value;
            }
        }

        /// <summary>
        /// SaveToXmlString writes this empty unless RememberPassword is set, so a later load
        /// without it sets the password to an empty string.
        /// </summary>
        [OptionsAttribute("Password")]
        public static string Password 
        { 
            get
            {
                return s_password;
            }
            set
            {
                s_password = value;
            }
        }

        [OptionsAttribute("RememberPassword")]
        public static bool RememberPassword
        {
            get
            {
                return s_rememberPassword;
            }
            set
            {
                s_rememberPassword = value;
            }
        }

        [OptionsAttribute("Database")]
        public static string Database 
        { 
            get
            {
                return s_database;
            }
            set
            {
                s_database = value;
            }
        }

        [OptionsAttribute("TrustedConnection")]
        public static bool TrustedConnection
        {
            get
            {
                return s_trustedConnection;
            }
            set
            {
                s_trustedConnection = value;
            }
        }

        [OptionsAttribute("NumberOfRows")]
        public static int NumberOfRows 
        { 
            get
            {
                return s_numberOfRows;
            }
            set
            {
                s_numberOfRows = value;
            }
        }

        [OptionsAttribute("InvalidData")]
        public static string InvalidData 
        { 
            get
            {
                return s_invalidData;
            }
            set
            {
                s_invalidData = value;
            }
        }

        [OptionsAttribute("TableClearData")]
        public static bool TableClearData
        {
            get
            {
                return s_tableClearData;
            }
            set
            {
                s_tableClearData = value;
            }
        }

        /// <summary>
        /// Stored under the id TableSeed but backed by s_seed, which is separate from the m_seed
        /// behind Seed.
        /// </summary>
        [OptionsAttribute("TableSeed")]
        public static int TableSeed 
        { 
            get
            {
                return s_seed;
            }
            set
            {
                s_seed = value;
            }
        }

        [OptionsAttribute("Seed")]
        public static int Seed
        {
            get
            {
                return m_seed;
            }
            set
            {
                m_seed = value;
            }
        }

        [OptionsAttribute("RowCount")]
        public static int RowCount
        {
            get
            {
                return m_rowCount;
            }
            set
            {
                m_rowCount = value;
            }
        }

        [OptionsAttribute("ClearData")]
        public static bool ClearData
        {
            get
            {
                return m_clearData;
            }
            set
            {
                m_clearData = value;
            }
        }

        [OptionsAttribute("Unique")]
        public static bool Unique 
        { 
            get
            {
                return s_Unique;
            }
            set
            {
                s_Unique = value;
            }
        }

        [OptionsAttribute("AllowNull")]
        public static bool AllowNull 
        { 
            get
            {
                return s_allowNull;
            }
            set
            {
                s_allowNull = value;
            }
        }

        /// <summary>
        /// A plain int with no range check; any value is stored and written as given.
        /// </summary>
        [OptionsAttribute("NullPercentage")]
        public static int NullPercentage 
        { 
            get
            {
                return s_percNull;
            }
            set
            {
                s_percNull = value;
            }
        }

        [OptionsAttribute("Loop")]
        public static bool Loop 
        { 
            get
            {
                return s_loop;
            }
            set
            {
                s_loop = value;
            }
        }

        [OptionsAttribute("Shuffle")]
        public static bool Shuffle
        {
            get
            {
                return s_shuffle;
            }
            set
            {
                s_shuffle = value;
            }
        }

        /// <summary>
        /// Written as the Option element's children through ObjectsSelectionOptions.ToXml with an
        /// empty val attribute. On load it is restored in place by clearing the existing object and
        /// calling its FromXml.
        /// </summary>
        [OptionsAttribute("ObjectsSelection", false)]
        public static ObjectsSelectionOptions ObjectsSelection
        {
            get
            {
                return s_objectsSelection;
            }
            set
            {
                s_objectsSelection = value;
            }
        }

        /// <summary>
        /// Handled like ObjectsSelection through TableSelectionOption.ToXml and FromXml. Its ToXml
        /// output is never empty, so this option is always written as an open element with
        /// children.
        /// </summary>
        [OptionsAttribute ("TableSelection", false)]
        public static TableSelectionOption TableSelection
        {
            get
            {
                return s_tablesSelection;
            }
            set
            {
                s_tablesSelection = value;
            }
        }

        /// <summary>
        /// Has no OptionsAttribute, so neither custom XML method reads or writes it.
        /// </summary>
        public static ProjectOptions DefaultOptions
        {
            get
            {
                return s_defaultOptions;
            }
            set
            {
                s_defaultOptions = value;
            }
        }

        /// <summary>
        /// Public read/write instance properties such as these are also what XmlSerializer writes
        /// to Options.xml.
        /// </summary>
        [OptionsAttribute("Author")]
        public string Author
        {
            get
            {
                return m_author;
            }
            set
            {
                m_author = value;
            }
        }

        [OptionsAttribute("Legal")]
        public string Legal
        {
            get
            {
                return m_legal;
            }
            set
            {
                m_legal = value;
            }
        }

        [OptionsAttribute("IncludeHeader")]
        public bool IncludeHeader
        {
            get
            {
                return m_includeHeader;
            }
            set
            {
                m_includeHeader = value;

            }
        }

        [OptionsAttribute("IncludeAuthor")]
        public bool IncludeAuthor
        {
            get
            {
                return m_includeAuthor;
            }
            set
            {
                m_includeAuthor = value;
            }
        }

        [OptionsAttribute("IncludeLegal")]
        public bool IncludeLegal
        {
            get
            {
                return m_includeLegal;
            }
            set
            {
                m_includeLegal = value;
            }
        }

        [OptionsAttribute("IncludeDateAndTime")]
        public bool IncludeDateAndTime
        {
            get
            {
                return m_includeDateAndTime;
            }
            set
            {
                m_includeDateAndTime = value;
            }
        }

        /// <summary>
        /// The setter caps values above 20, so setting 35 stores 20. Lower values, including zero
        /// and negatives, are stored unchanged.
        /// </summary>
        [DefaultValue(10)]
        public int RecentFilesShownCount
        {
            get
            {
                return m_recentFilesShownCount;
            }
            set
            {
                m_recentFilesShownCount = value;
                if (m_recentFilesShownCount > 20) m_recentFilesShownCount = 20;
            }
        }

        /// <summary>
        /// Has no OptionsAttribute, so it is saved only through XmlSerializer. The default name
        /// holds %Date% and %Time% tokens.
        /// </summary>
        public string SqlScriptOutputTemplate { get; set; } = "Populate_%Date%_%Time%";

        /// <summary>
        /// Stored under the id PrintStatements, which differs from the property name.
        /// </summary>
        [OptionsAttribute("PrintStatements")]
        public bool IncludePrintStatements
        {
            get
            {
                return m_includePrintStatements;
            }
            set
            {
                m_includePrintStatements = value;
            }
        }

        [OptionsAttribute("ScriptPrint")]
        public bool ScriptPrint
        {
            get
            {
                return m_scriptPrint;
            }
            set
            {
                m_scriptPrint = value;
            }
        }

        [OptionsAttribute("ScriptComments")]
        public bool ScriptComments
        {
            get
            {
                return m_scriptComments;
            }
            set
            {
                m_scriptComments = value;
            }
        }

        /// <summary>
        /// The getter returns a copy, so changing the returned array leaves the list unchanged.
        /// Assigning null only empties the list.
        /// </summary>
        public string[] RecentFolders
        {
            get
            {
                return m_recentFolders.ToArray();
            }
            set
            {
                m_recentFolders.Clear();
                if(value != null)
                {
                    m_recentFolders.AddRange(value);
                }
            }
        }

        public int VersionFormat
        {
            get { return m_versionFormat; }
            set { m_versionFormat = value; }
        }

        /// <summary>
        /// The first read creates an empty list. Each later read first drops entries whose file no
        /// longer exists on disk, so a read can change the list.
        /// </summary>
        public RecentFileList RecentProjects
        {
            get
            {
                if(m_recentProjects == null)
                {
                    m_recentProjects = new RecentFileList();
                }
                else
                {
                    CheckRecentProjects(m_recentProjects);
                }
                return m_recentProjects;
            }
            set
            {
                m_recentProjects = value;
            }
        }

        /// <summary>
        /// A free-form string with no OptionsAttribute, saved only through XmlSerializer.
        /// </summary>
        public string AppOptions { get; set; }

        [OptionsAttribute("OutputElements")]
        public string OutputElements
        {
            get
            {
                return m_outputElements;
            }
            set
            {
                m_outputElements = value;
            }
        }

        /// <summary>
        /// Resets only RecentFilesShownCount. All other fields keep their initial values.
        /// </summary>
        public void SetDefaults()
        {
            m_recentFilesShownCount = 20;
        }

        /// <summary>
        /// Loads the specified options class type and file name.
        /// </summary>
        /// <param name="optionsClassType">Type of the options class.</param>
        /// <param name="fileName">Name of the file.</param>
        public static object CreateFromFile(Type optionsClassType, string fileName)
        {
            // Any failure opening or deserialising the file, including a type mismatch, returns
            // null instead of throwing. Callers treat null as meaning no options.
            try
            {
                using(StreamReader reader = new StreamReader(fileName))
                {
                    XmlSerializer serializer = new XmlSerializer(optionsClassType);
                    return serializer.Deserialize(reader);
                }
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Removes, by file path, each recent entry whose file is missing. The RecentProjects
        /// getter calls this on every read after the first.
        /// </summary>
        private static void CheckRecentProjects(RecentFileList recentProjects)
        {
            foreach(RecentFile file in recentProjects.GetArraySortedByPin())
            {
                if(!File.Exists(file.FilePath))
                {
                    recentProjects.Remove(file.FilePath);
                }
            }
        }

        /// <summary>
        /// Replaces the element's contents with the Options markup, so any existing children are
        /// lost.
        /// </summary>
        internal void SaveToXml(XmlElement xmlElement)
        {
            xmlElement.InnerXml = SaveToXmlString();
        }

        /// <summary>
        /// Saves the options to xml string.
        /// </summary>
        public string SaveToXmlString()
        {
            return SaveToXmlString(false);
        }
        /// <summary>
        /// The named semaphore has one slot, so only one writer at a time, in any process on the
        /// machine using the name SaveOptions, can touch the file. XmlSerializer works on the
        /// runtime type of go, so the object written need not be a ProjectOptions. IO errors are
        /// dropped silently; other exceptions propagate after the semaphore is released.
        /// </summary>
        public static void SaveOptions(object go)
        {
            Semaphore semaphore = new Semaphore(1, 1, "SaveOptions");
            semaphore.WaitOne();
            try
            {
                using(StreamWriter writer = new StreamWriter(s_filename))
                {
                    XmlSerializer serializer = new XmlSerializer(go.GetType());
                    serializer.Serialize(writer, go);
                    writer.Close();
                }
            }
            catch(IOException)
            {
            }
            finally
            {
                semaphore.Release();
            }
        }
        private string SaveToXmlString(bool forErrorReport)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder propertyValueElementsXml = new StringBuilder();
            // The output is an Options root carrying version 1, then one Option element per marked
            // property with id and val attributes, plus child elements for lists and selections.
            sb.AppendFormat("<Options version=\"{0}\">\r\n", VERSION);

            // GetProperties without binding flags returns public static as well as instance
            // properties, so the static connection and generation settings are included. Static
            // getters ignore the this argument passed to GetValue.
            foreach(PropertyInfo pInfo in GetType().GetProperties())
            {
                OptionsAttribute optAttrib = (Attribute.GetCustomAttribute(pInfo, typeof(OptionsAttribute)) as OptionsAttribute);
                if(optAttrib != null)
                {
                    // Cleared for each property so that child XML from the previous property is
                    // not carried over.
                    propertyValueElementsXml.Length = 0;
                    string val = string.Empty;
                    // The id comes from the attribute name, not the property name, and is
                    // XML-encoded.
                    string prop = optAttrib.Name.XmlEncode();
                    if(pInfo.CanRead)
                    {
                        try
                        {
                            // continue also skips the append at the end of the loop, so an error
                            // report holds only the empty Options wrapper.
                            if(forErrorReport) continue;

                            // Serializable options are written straight into sb through the
                            // StringWriter, as an Option element wrapping the XmlSerializer
                            // output, and then skip the generic append. A null value writes
                            // nothing at all.
                            if(optAttrib.Serializable)
                            {
                                object prop2 = pInfo.GetValue(this, null);
                                if(prop2 != null)
                                {
                                    XmlSerializer s2 = new XmlSerializer(prop2.GetType());
                                    using(StringWriter tw = new StringWriter(sb))
                                    {
                                        using(XmlTextWriter xtw = new XmlTextWriter(tw))
                                        {
                                            xtw.Indentation = 2;
                                            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                                            xmlWriterSettings.OmitXmlDeclaration = true;
                                            xmlWriterSettings.Indent = true;
                                            xmlWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;
                                            using(XmlWriter writer = XmlWriter.Create(xtw, xmlWriterSettings))
                                            {
                                                writer.WriteStartElement("Option");
                                                writer.WriteAttributeString("id", prop);
                                                XmlSerializerNamespaces nms = new XmlSerializerNamespaces();
                                                // Mapping the empty prefix to an empty namespace
                                                // stops XmlSerializer from adding xsi and xsd
                                                // declarations to the fragment.
                                                nms.Add(string.Empty, string.Empty);
                                                s2.Serialize(writer, prop2, nms);
                                                writer.WriteEndElement();
                                                writer.Close();
                                            }
                                        }
                                    }
                                }
                                continue;
                            }
                            if(pInfo.PropertyType.IsEnum)
                            {
                                // Enums are stored as their numeric value, so a member whose value
                                // is 2 writes val='2'.
                                val = Convert.ToInt32(pInfo.GetValue(this, null)).ToString().XmlEncode();
                            }
                            else if(pInfo.PropertyType == typeof(Encoding))
                            {
                                // A null encoding is written as unicode. An encoding matching none
                                // of the five listed instances leaves val empty.
                                Encoding encoding = pInfo.GetValue(this, null) as Encoding;
                                if(encoding != null)
                                {
                                    if(encoding == Encoding.ASCII)
                                    {
                                        val = "ascii";
                                    }
                                    else if(encoding == Encoding.Default)
                                    {
                                        val = "default";
                                    }
                                    else if(encoding == Encoding.Unicode)
                                    {
                                        val = "unicode";
                                    }
                                    else if(encoding == Encoding.UTF7)
                                    {
                                        val = "utf7";
                                    }
                                    else if(encoding == Encoding.UTF8)
                                    {
                                        val = "utf8";
                                    }
                                }
                                else
                                {
                                    val = "unicode";
                                }
                            }
                            else if(pInfo.PropertyType == typeof(List<string>))
                            {
                                // A list writes val='list' and one script element per entry, with
                                // the entry as its filename. A null list writes val='null'.
                                List<string> eraseQueries = pInfo.GetValue(this, null) as List<string>;
                                if(eraseQueries != null)
                                {
                                    val = "list";
                                    foreach(string query in eraseQueries)
                                    {
                                        propertyValueElementsXml.AppendFormat("<script filename=\"{0}\"/>\r\n", query.XmlEncode());
                                    }
                                }
                                else
                                {
                                    val = "null";
                                }
                            }
                            else if(pInfo.PropertyType == typeof(ObjectsSelectionOptions))
                            {
                                ObjectsSelectionOptions objOptionselected = pInfo.GetValue(this, null) as ObjectsSelectionOptions;
                                // val stays empty, and the object's own XML becomes the element
                                // body.
                                propertyValueElementsXml.Append(objOptionselected.ToXml());
                            }
                            else if(pInfo.PropertyType == typeof(TableSelectionOption))
                            {
                                TableSelectionOption tablesSelected = pInfo.GetValue(this, null) as TableSelectionOption;
                                propertyValueElementsXml.Append(tablesSelected.ToXml());
                            }
                            else
                            {
                                object v = pInfo.GetValue(this, null);
                                // Other values go through ToString, so true becomes val='True',
                                // which LoadFromXml accepts because it lowercases before
                                // comparing. The password is blanked unless RememberPassword is
                                // true.
                                if(v == null || (pInfo.Name == nameof(Password) && !s_rememberPassword))
                                {
                                    val = string.Empty;
                                }
                                else
                                {
                                    val = v.ToString().XmlEncode();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // An exception while reading a value is swallowed above, and the option is
                    // still written with whatever val held, usually empty. With no child XML the
                    // element is self-closing; otherwise the children go between its open and
                    // close tags.
                    if(propertyValueElementsXml.Length == 0)
                    {
                        sb.AppendFormat("<Option id='{0}' val='{1}'/>\r\n", prop, val);
                    }
                    else
                    {
                        sb.AppendFormat("<Option id='{0}' val='{1}'>{2}</Option>\r\n", prop, val, propertyValueElementsXml);
                    }
                }
            }
            sb.Append("</Options>\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns -1 when the version attribute is missing or is not an invariant-culture integer,
        /// for example version="abc".
        /// </summary>
        private static int GetVersion(XmlElement node)
        {
            int ver;
            if(!Int32.TryParse(node.GetAttribute("version"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ver))
            {
                ver = -1;
            }
            return ver;
        }

        /// <summary>
        /// Loads from xml string.
        /// </summary>
        /// <param name="xmlOptions">The XML options.</param>
        public void LoadFromXmlString(string xmlOptions)
        {
            // All parse and load errors are swallowed, so bad input can leave the options partly
            // updated. The markup is applied only when an Options element exists somewhere in it,
            // and then the document's first child is passed on.
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlOptions);
                if(doc.GetElementsByTagName("Options").Item(0) is XmlElement)
                {
                    LoadFromXml(doc.FirstChild);
                }
            }
            catch {}
        }

        internal bool LoadFromXml(XmlNode rootElement)
        {
            XmlElement rootNode;
            // The root may be the Options element itself, matched without regard to case, or a
            // parent whose Options child is used.
            if(String.Compare(rootElement.Name, "Options", true) == 0)
            {
                rootNode = (XmlElement) rootElement;
            }
            else
            {
                rootNode = (XmlElement) rootElement.SelectSingleNode("Options");
            }
            int version = GetVersion(rootNode);
            PropertyInfo[] pInfo;
            XmlNode idAttrib, valAttrib;
            
            pInfo  = this.GetType().GetProperties();
            // GetElementsByTagName finds Option elements at any depth below the root, in document
            // order. A later element with the same id overwrites what an earlier one set.
            foreach(XmlElement elem in rootNode.GetElementsByTagName("Option"))
            {
                {
                    idAttrib = elem.Attributes.GetNamedItem("id");
                    valAttrib = elem.Attributes.GetNamedItem("val");
                    // An element without a val attribute changes nothing, because the loop below
                    // only reads attributes.
                    if(valAttrib == null)
                    {
                        foreach(PropertyInfo p in pInfo)
                        {
                            OptionsAttribute optAttrib = (Attribute.GetCustomAttribute(p, typeof(OptionsAttribute)) as OptionsAttribute);

                            if(optAttrib != null)
                            {
                                if(optAttrib.Serializable)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach(PropertyInfo p in pInfo)
                        {
                            OptionsAttribute optAttrib = (Attribute.GetCustomAttribute(p, typeof(OptionsAttribute)) as OptionsAttribute);

                            if(optAttrib != null)
                            {
                                // Only non-Serializable options are restored, matched by comparing
                                // the lowercased attribute name with the lowercased id.
                                if(!optAttrib.Serializable)
                                {
                                    if(optAttrib.Name.ToLower() == idAttrib.Value.ToLower())
                                    {
                                        try
                                        {
                                            // Read-only properties are skipped silently.
                                            if(p.CanWrite)
                                            {
                                                if(p.PropertyType == typeof(string))
                                                {
                                                    p.SetValue(this, valAttrib.Value, null);
                                                }
                                                else if(p.PropertyType == typeof(int))
                                                {
                                                    int iValue = 0;
                                                    try
                                                    {
                                                        // Int32.Parse uses the current culture. Text such as
                                                        // 'abc', or an empty val, sets the property to 0
                                                        // rather than failing; the decimal branch below
                                                        // falls back to zero the same way.
                                                        iValue = Int32.Parse(valAttrib.Value);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    p.SetValue(this, iValue, null);
                                                }
                                                else if(p.PropertyType == typeof(decimal))
                                                {
                                                    decimal dValue = decimal.Zero;
                                                    try
                                                    {
                                                        dValue = Decimal.Parse(valAttrib.Value);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    p.SetValue(this, dValue, null);
                                                }
                                                else if(p.PropertyType == typeof(bool))
                                                {
                                                    bool bValue = false;
                                                    // Only 'true' in any casing gives true. 'True' from
                                                    // SaveToXmlString matches, while '1' or 'yes' give
                                                    // false.
                                                    if(valAttrib.Value.ToLower() == "true")
                                                    {
                                                        bValue = true;
                                                    }
                                                    p.SetValue(this, bValue, null);
                                                }
                                                else if(p.PropertyType == typeof(TableSelectionOption))
                                                {
                                                    // The existing shared object is cleared and refilled
                                                    // from this Option element's children; if the
                                                    // current value is null it is left alone. An
                                                    // exception from FromXml, such as one caused by a
                                                    // missing attribute, is swallowed by the catch
                                                    // below, and any items added before it stay in
                                                    // place.
                                                    TableSelectionOption tablesSelected = p.GetValue(this, null) as TableSelectionOption;
                                                    if(tablesSelected != null)
                                                    {
                                                        tablesSelected.Clear();
                                                        tablesSelected.FromXml(elem);
                                                    }
                                                }
                                                else if(p.PropertyType == typeof(ObjectsSelectionOptions))
                                                {
                                                    ObjectsSelectionOptions objOptionselected = p.GetValue(this, null) as ObjectsSelectionOptions;
                                                    if(objOptionselected != null)
                                                    {
                                                        objOptionselected.Clear();
                                                        objOptionselected.FromXml(elem);
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns true in every case. Enum, Encoding and List<string> values written by
            // SaveToXmlString have no branch above, so they are not restored.
            return true;
        }
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TableSelectionOption
    {
        /// <summary>
        /// Ordered list of per-table settings. Items are only appended or cleared all at once,
        /// never replaced one by one.
        /// </summary>
        private List<TableSelectionItem> m_tablesSelection = new List<TableSelectionItem>();

        public TableSelectionOption()
        {
        }

        public void Clear()
        {
            m_tablesSelection.Clear();
        }

        public void Add(string tableName, int rowCount, string invalidData, bool clearData, int seed, bool Unique, bool allowNull, int percOfNull, bool shuffle, bool loop)
        {
            m_tablesSelection.Add(new TableSelectionItem(tableName, rowCount, invalidData, clearData, seed, Unique, allowNull, percOfNull, shuffle, loop));
        }

        /// <summary>
        /// Returns the internal list itself, so later Add or Clear calls show through it.
        /// </summary>
        public IEnumerable<TableSelectionItem> Get()
        {
            return m_tablesSelection;
        }

        /// <summary>
        /// Appends one item per child element named Item (case-insensitive) without clearing first.
        /// Every attribute must be present: a missing one throws NullReferenceException, and a
        /// non-integer RowCount, Seed or PercOfNull throws FormatException from int.Parse. An
        /// unreadable boolean becomes false, because TryParse sets its out value to false on
        /// failure, which overrides the true preset for clearData.
        /// </summary>
        public void FromXml(XmlElement xmlElement)
        {
            foreach(XmlNode elem in xmlElement.ChildNodes)
            {
                if(string.Compare(elem.Name, "Item", true) == 0)
                {
                    bool clearData = true;
                    bool Unique = false;
                    bool allowNull = false;
                    bool shuffle = false;
                    bool loop = false;

                    string tableName = elem.Attributes["TableName"].Value;
                    int rowCount = int.Parse(elem.Attributes["RowCount"].Value);
                    string invalidData = elem.Attributes["InvalidData"].Value;
                    Boolean.TryParse(elem.Attributes["ClearData"].Value, out clearData);
                    int seed = int.Parse(elem.Attributes["Seed"].Value);
                    Boolean.TryParse(elem.Attributes["Unique"].Value, out Unique);
                    Boolean.TryParse(elem.Attributes["AllowNull"].Value, out allowNull);
                    int percOfNull = int.Parse(elem.Attributes["PercOfNull"].Value);
                    Boolean.TryParse(elem.Attributes["Shuffle"].Value, out shuffle);
                    Boolean.TryParse(elem.Attributes["Loop"].Value, out loop);
                    Add(tableName, rowCount, invalidData, clearData, seed, Unique, allowNull, percOfNull, shuffle, loop);
                }
            }
        }

        /// <summary>
        /// Produces one self-closing Item element per entry, each on its own tab-indented line,
        /// with booleans as lowercase true or false. The result always ends with a line break, so
        /// even an empty list gives a non-empty string. FromXml reads back these same attribute
        /// names.
        /// </summary>
        public string ToXml()
        {
            string ret = string.Empty;
            foreach(TableSelectionItem tableSelection in m_tablesSelection)
            {
                ret += string.Format("\r\n\t<Item TableName=\"{0}\" RowCount=\"{1}\" InvalidData=\"{2}\" ClearData=\"{3}\" Seed=\"{4}\" Unique=\"{5}\" AllowNull=\"{6}\" PercOfNull=\"{7}\" Shuffle=\"{8}\" Loop=\"{9}\" />",
                    tableSelection.TableName.XmlEncode(),
                    tableSelection.RowCount.ToString().XmlEncode(),
                    tableSelection.InvalidData.XmlEncode(),
                    tableSelection.ClearData ? "true" : "false",
                    tableSelection.Seed.ToString().XmlEncode(),
                    tableSelection.Unique ? "true" : "false",
                    tableSelection.AllowNull ? "true" : "false",
                    tableSelection.NullPercentage.ToString().XmlEncode(),
                    tableSelection.Shuffle ? "true" : "false",
                    tableSelection.Loop ? "true" : "false");
            }
            return ret + "\r\n";
        }

        /// <summary>
        /// One table's settings, fixed by the constructor and exposed only through read-only
        /// properties.
        /// </summary>
        public class TableSelectionItem
        {
            private string m_tableName = string.Empty;
            private int m_rowCount;
            private string m_invalidData = string.Empty;
            private bool m_clearData;
            private int m_seed;
            private bool m_Unique;
            private bool m_allowNull;
            private int m_nullPercentage;
            private bool m_shuffle;
            private bool m_loop;

            /// <summary>
            /// Arguments are stored as given, with no range or null checks. percOfNull becomes
            /// NullPercentage.
            /// </summary>
            public TableSelectionItem(string tableName, int rowCount, string invalidData, bool clearData, int seed, bool Unique, bool allowNull, int percOfNull, bool shuffle, bool loop)
            {
                this.m_tableName = tableName;
                this.m_rowCount = rowCount;
                this.m_invalidData = invalidData;
                this.m_clearData = clearData;
                this.m_seed = seed;
                this.m_Unique = Unique;
                this.m_allowNull = allowNull;
                this.m_nullPercentage = percOfNull;
                this.m_shuffle = shuffle;
                this.m_loop = loop;
            }

            public string TableName
            {
                get
                {
                    return m_tableName;
                }
            }

            public int RowCount
            {
                get
                {
                    return m_rowCount;
                }
            }

            public string InvalidData
            {
                get
                {
                    return m_invalidData;
                }
            }

            public bool ClearData
            {
                get
                {
                    return m_clearData;
                }
            }

            public int Seed
            {
                get
                {
                    return m_seed;
                }
            }

            public bool Unique
            {
                get
                {
                    return m_Unique;
                }
            }

            public bool Shuffle
            {
                get
                {
                    return m_shuffle;
                }
            }

            public bool Loop
            {
                get
                {
                    return m_loop;
                }
            }

            public bool AllowNull
            {
                get
                {
                    return m_allowNull;
                }
            }

            public int NullPercentage
            {
                get
                {
                    return m_nullPercentage;
                }
            }
        }
    }
}
