using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SelsaRen.DataGenerator.Generators.WeightedRegexList;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.Common.UI;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Wraps a saved sub generator under a user-chosen name and a column type. This is the object
    /// Save serializes into the XML file at DefaultPath.
    /// </summary>
    [Serializable]
    public class UserDefinedGenerator : BaseGenerator
    {
        #region Fields
        /// <summary>
        /// Backing field for <see cref="Type"/> property
        /// </summary>
        private string m_type;

        /// <summary>
        /// Backing field for <see cref="GeneratorName"/> property
        /// </summary>
        private string m_generatorName;

        /// <summary>
        /// SubGenerator field for <see cref="SubGenerator"/> property
        /// </summary>
        private BaseGenerator m_subGenerator;

        /// <summary>
        /// Backing field for <see cref="ValidGenerators"/> property
        /// </summary>
        private List<string> m_validGenerators;
        #endregion

        #region Properties
        /// <summary>
        /// Path to UserDefined generator
        /// </summary>
        public string UserDefinedPath { get; set; }

        /// <summary>
        /// Name of sub generator
        /// </summary>
        public string SubgeneratorName { get; set; }

        /// <summary>
        /// Gets or sets sub generator.
        /// </summary>
        /// <value>
        /// The sub generator.
        /// </value>
        public BaseGenerator SubGenerator
        {
            get { return m_subGenerator; }
            set
            {
                if (m_subGenerator != value)
                {
                    m_subGenerator = value;
                    RaisePropertyChanged(nameof(SubGenerator));
                }
            }
        }

        /// <summary>
        /// Lists of valid generators
        /// </summary>
        [XmlIgnore]
        public List<string> ValidGenerators
        {
            get
            {
                // Recomputed from the stored generators on every read, so a list assigned through
                // the setter is replaced on the next get.
                m_validGenerators = UserDefinedHelper.GetGeneratorNamesForType(m_type);
                return m_validGenerators;
            }
            set { m_validGenerators = value; }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// Gets or sets the name of user defined generator.
        /// </summary>
        /// <value>The name of the generator.</value>
        public string GeneratorName
        {
            get { return m_generatorName; }
            set
            {
                if (m_generatorName != value)
                {
                    m_generatorName = value;
                    RaisePropertyChanged(nameof(GeneratorName));
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for user defined generator. Contains sub generator, generator name and type
        /// </summary>
        /// <param name="generator">Sub generator</param>
        /// <param name="subName">Name of user defined generator. (Can be anything)</param>
        /// <param name="type">Type of sub generator</param>
        public UserDefinedGenerator(BaseGenerator generator, string subName, string type)
        {
            m_subGenerator = generator;
            m_type = type;
            m_generatorName = subName;
        }

        /// <summary>
        /// Default constructor for serialization
        /// </summary>
        public UserDefinedGenerator()
        {
        }
        #endregion

        #region BaseGenerator implementation
        /// <summary>
        /// Returns an generated values enumerator without nulls.
        /// </summary>
        /// <returns>Instance of <see cref="IEnumerator"/></returns>
        public override IEnumerator GetGeneratedDataWithoutNulls()
        {
            // Generation is delegated entirely to SubGenerator, so it must be set before this is
            // called.
            return SubGenerator.GetGeneratedDataWithoutNulls();
        }
        #endregion

        /// <summary>
        /// Returns name of user defined generator
        /// </summary>
        /// <returns>String name</returns>
        public override string ToString()
        {
            return "User defined";
        }
    }
}

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Keeps an in-memory dictionary of user defined generators keyed by name, mirrored in the XML
    /// file at DefaultPath.
    /// </summary>
    public class UserDefinedHelper
    {
        #region Fields
        /// <summary>
        /// Backing field for <see cref="UserDefinedGenerators"/> property
        /// </summary>
        private static Dictionary<String, UserDefinedGenerator> s_userDefinedGenerators;

        /// <summary>
        /// Variable for checking whether user defined for is saved
        /// </summary>
        private static bool m_isSave = false;
        #endregion

        #region Events
        /// <summary>
        /// Occurs when an error happened during export.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ErrorOccured;
        #endregion

        #region Properties
        public static string DefaultPath { get; set; }
        public static string SharePath { get; set; }
        /// <summary>
        /// Result of the last Save call. The backing field is static, so all instances share it.
        /// </summary>
        public static bool IsSave
        {
            get { return m_isSave; }
        }

        /// <summary>
        /// Gets or sets the user defined generators.
        /// </summary>
        /// <value>The user defined generators.</value>
        public static Dictionary<String, UserDefinedGenerator> UserDefinedGenerators
        {
            get
            {
                // Loaded lazily on first access. Load replaces the dictionary, so a missing file
                // gives an empty dictionary rather than null.
                if (s_userDefinedGenerators == null)
                {
                    Load();
                }
                return s_userDefinedGenerators;
            }
            set { s_userDefinedGenerators = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Saves new user defined generator
        /// </summary>
        /// <param name="generator">Parent generator. Contains all variables such as seed...</param>
        /// <param name="name">Name of user defined generator. (Can be anything)</param>
        /// <param name="type">Type of sub generator</param>
        public void Save(BaseGenerator generator, string name, string type, bool share,
            List<string> shareDestinations, bool fromFile = true)
        {
            // A null destination list is treated as having no share destinations.
            if(shareDestinations==null)
            {
                shareDestinations = new List<string>();
            }
            // A name already in use is rejected without touching the file, and IsSave then reads
            // false.
            if (UserDefinedGenerators != null && UserDefinedGenerators.ContainsKey(name))
            {
                m_isSave = false;
                return;
            }

            UserDefinedGenerator toAdd = new UserDefinedGenerator(generator, name, type)
            {
                Type = type
            };

            // The first save creates the directory and a file holding only an empty
            // UserDefinedGenerators root, so the load below has a root to append to.
            if (!File.Exists(DefaultPath))
            {
                var doc = new XmlDocument();
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(DefaultPath));
                    using (var xw = doc.CreateNavigator().AppendChild())
                    {
                        xw.WriteStartElement("UserDefinedGenerators");
                        xw.WriteEndElement();
                        xw.Flush();
                    }
                    doc.Save(DefaultPath);
                }
                catch (Exception ex)
                {
                    if (ErrorOccured != null)
                    {
                        ErrorOccured(this, new ExceptionEventArgs(ex));
                    }
                    m_isSave = false;
                    return;
                }
            }

            try
            {
                var doc = new XmlDocument();
                doc.Load(DefaultPath);
                // The generator is serialized into a separate document first, so the same node can
                // be imported into both the main file and the share file.
                var subdoc = new XmlDocument();

                using (var xw = subdoc.CreateNavigator().AppendChild())
                {
                    new XmlSerializer(typeof (UserDefinedGenerator)).Serialize(xw, toAdd);
                    xw.Flush();
                }
                XmlNode node = doc.ImportNode(subdoc.FirstChild, true);
                // doc.FirstChild is taken as the root, so the file must begin with the root
                // element rather than a declaration or comment.
                doc.FirstChild.AppendChild(node);
                doc.Save(DefaultPath);

                // The dictionary is updated only after the file was written, so a failed write
                // leaves memory and file in step.
                UserDefinedGenerators.Add(name, toAdd);

                if (share)
                {
                    // Each share file holds one generator under its own root, the layout
                    // LoadFromFile reads back. It is named after the generator, e.g. "MyGen"
                    // becomes MyGen.xml in every destination.
                    XmlDocument shareDoc = new XmlDocument();
                    try
                    {
                        using (XmlWriter xw = shareDoc.CreateNavigator().AppendChild())
                        {
                            xw.WriteStartElement("UserDefinedGenerators");
                            xw.WriteEndElement();
                            xw.Flush();
                        }
                        XmlNode shareNode = shareDoc.ImportNode(subdoc.FirstChild, true);
                        shareDoc.FirstChild.AppendChild(shareNode);
                        foreach (var dest in shareDestinations)
                        {
                            shareDoc.Save(Path.Combine(dest, name + ".xml"));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A share failure returns with IsSave false, even though the local file
                        // and the dictionary already contain the generator. Destinations written
                        // before the failure keep their files.
                        if (ErrorOccured != null)
                        {
                            ErrorOccured(this, new ExceptionEventArgs(ex));
                        }
                        m_isSave = false;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ErrorOccured != null)
                {
                    ErrorOccured(this, new ExceptionEventArgs(ex));
                }
                m_isSave = false;
                return;
            }

            m_isSave = true;
        }

        /// <summary>
        /// Load user defined generators from <see cref="DefaultPath"/>.
        /// </summary>
        public static void Load()
        {
            // The dictionary is replaced before the file check, so calling Load discards every
            // in-memory entry.
            s_userDefinedGenerators = new Dictionary<string, UserDefinedGenerator>();
            if (!File.Exists(DefaultPath))
            {
                return;
            }
            var doc = new XmlDocument();
            doc.Load(DefaultPath);
            object toDes = new object();
            // Every child of the root is deserialized as one generator. A duplicate GeneratorName
            // makes Dictionary.Add throw out of Load.
            foreach (XmlNode node in doc.FirstChild.ChildNodes)
            {
                var xs = new XmlSerializer(typeof (UserDefinedGenerator));
                using (var xr = new XmlNodeReader(node))
                {
                    toDes = xs.Deserialize(xr);
                }
                UserDefinedGenerator insertGen = toDes as UserDefinedGenerator;
                if (insertGen != null)
                {
                    s_userDefinedGenerators.Add(insertGen.GeneratorName, insertGen);
                }
            }
        }

        /// <summary>
        /// Tries to load generators from the given file paths.
        /// </summary>
        /// <param name="filePaths">An array of file paths to inspect.</param>
        public void LoadFromFile(string[] filePaths)
        {
            // Each path is checked and imported on its own. A problem with one file is reported,
            // and the loop moves on to the next.
            var doc = new XmlDocument();

            foreach (var filePath in filePaths)
            {
                if (!File.Exists(filePath))
                {
                    MetroMessages.Info("File " + Path.GetFileName(filePath) + " doesn't exist");
                    continue;
                }

                // The extension check ignores case, so ".XML" passes as well.
                if (string.IsNullOrEmpty(Path.GetExtension(filePath))
                    || Path.GetExtension(filePath).ToLower() != ".xml")
                {
                    MetroMessages.Info("File " + Path.GetFileNameWithoutExtension(filePath) + " is not an XML file");
                    continue;
                }

                try
                {
                    doc.Load(filePath);

                    var xs = new XmlSerializer(typeof(UserDefinedGenerator));
                    object obj;

                    // Only the first entry under the root is read, matching the single-generator
                    // share file written by Save.
                    using (var xr = new XmlNodeReader(doc.FirstChild.FirstChild))
                    {
                        obj = xs.Deserialize(xr);
                    }

                    var userDefined = obj as UserDefinedGenerator;
                    if (userDefined == null)
                    {
                        MetroMessages.Info("File " + Path.GetFileName(filePath) + " is not a User defined generator");
                        continue;
                    }

                    // Names already loaded are skipped rather than overwritten.
                    if (UserDefinedGenerators.ContainsKey(userDefined.GeneratorName))
                    {
                        MetroMessages.Info("Generator " + Path.GetFileName(filePath) + " already exists");
                        continue;
                    }

                    // Imports are saved locally with sharing off, so importing never writes to
                    // share destinations.
                    Save(userDefined.SubGenerator, userDefined.GeneratorName, userDefined.Type, false, null, false);
                }
                catch (Exception exception)
                {
                    if (ErrorOccured != null)
                    {
                        ErrorOccured(this, new ExceptionEventArgs(exception));
                    }
                }
            }
        }

        /// <summary>
        /// Delete user defined generator
        /// </summary>
        /// <param name="name">Name of user defined generator</param>
        public static void Delete(string name)
        {
            // Unknown names are ignored. The file is rewritten before the dictionary entry is
            // removed, and only the first matching node is dropped.
            if (UserDefinedGenerators.ContainsKey(name))
            {
                var doc = new XmlDocument();
                doc.Load(DefaultPath);

                foreach (XmlNode node in doc.FirstChild.ChildNodes)
                {
                    if (node.ChildNodes[12].FirstChild.Value == name)
                    {
                        doc.FirstChild.RemoveChild(node);
                        break;
                    }
                }
                doc.Save(DefaultPath);
                UserDefinedGenerators.Remove(name);
            }
        }

        /// <summary>
        /// Finds names of user defined generators for the given type
        /// </summary>
        /// <param name="type">Type of generator</param>
        /// <returns>List of names for sub generator</returns>
        public static List<String> GetGeneratorNamesForType(string type)
        {
            // A generator qualifies when its type equals the requested one or maps to it through
            // s_userDefinedGeneratorsTypes_Mapper. For example, a "tinyint" generator is listed
            // for "int", but an "int" generator is not listed for "tinyint".
            var generatorNames = new List<String>();
            foreach (var pair in UserDefinedGenerators)
            {
                if (pair.Value.Type == type || subTypes(pair.Value.Type, type))
                {
                    generatorNames.Add(pair.Key);
                }
            }
            return generatorNames;
        }

        /// <summary>
        /// A little bit easier way to just check whether generators for this type exist
        /// </summary>
        /// <param name="type">Type of generator</param>
        /// <returns>True if existing other false</returns>
        public static bool GeneratorsExistForType(string type)
        {
            return UserDefinedGenerators.Values.Any(g => g.Type == type || subTypes(g.Type, type));
        }

        /// <summary>
        /// Checks whether generator type is equal or subtype
        /// </summary>
        /// <param name="gType">Generator type</param>
        /// <param name="type">Type of generator</param>
        /// <returns>True if is parent or same, otherwise false</returns>
        public static bool subTypes(string gType, string type)
        {
            // A type with no mapper entry, such as "bigint", returns false here and matches only
            // through the exact comparison done by the callers.
            try
            {
                return s_userDefinedGeneratorsTypes_Mapper[gType].Contains(type);
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Return Generator with the same values
        /// </summary>
        /// <param name="name">Name of generator</param>
        /// <returns>Generator instance of <see cref="BaseGenerator"/></returns>
        public static BaseGenerator GetGenerator(string name, bool getUserGen = false)
        {
            // The indexer throws KeyNotFoundException for an unknown name. The null check only
            // covers a stored null value.
            var gen = UserDefinedGenerators[name];
            if (gen != null)
            {
                // The stored sub generator is deep copied, so callers can change the returned
                // generator without altering the saved one.
                BaseGenerator generator = DeepCopyHelper.DeepCopy(gen.SubGenerator);
                // With getUserGen the copy comes back wrapped with the saved name and type.
                // Otherwise the bare copy is returned.
                if (getUserGen)
                {
                    return new UserDefinedGenerator(generator, gen.GeneratorName, gen.Type);
                }
                return new UserDefinedGenerator(generator, gen.GeneratorName, gen.Type).SubGenerator;

            }
            return null;
        }
    
        /// <summary>
        /// Maps a generator's type to every type its values fit into. Each narrower integer type
        /// lists itself and all wider ones. "bigint" and non-integer types have no entry.
        /// </summary>
        private static readonly Dictionary<string, List<string>> s_userDefinedGeneratorsTypes_Mapper = 
        new Dictionary<string, List<string>>() 
        {{"bit", new List<string>() {"bit", "tinyint", "smallint", "int", "bigint"}},
        {"tinyint", new List<string>() {"tinyint", "smallint", "int", "bigint"}},
        {"smallint", new List<string>() {"smallint", "int", "bigint"}},
        {"int", new List<string>() {"int", "bigint"}}};
        #endregion
    }
}
