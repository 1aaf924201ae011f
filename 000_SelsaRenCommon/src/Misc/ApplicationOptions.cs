/*
 * Loads shared options and per-product server aliases from XML files under local application data,
 * and saves the aliases back. Both loaders return early when the file is missing. A
 * deserialization failure (InvalidOperationException) is logged rather than thrown. The alias path
 * includes ProductInfo's product name, so each product reads and writes its own alias file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SelsaRen.Common.Logging;

namespace SelsaRen.Common.Misc
{
    /// <summary>
    /// Options shared by the products of the suite, kept in the user's local application data
    /// </summary>
    public class ApplicationOptions
    {
        /// <summary>
        /// This field is not readonly because Load replaces it with the deserialized object.
        /// </summary>
        private static ApplicationOptions s_instance = new ApplicationOptions();

        public static ApplicationOptions Instance
        {
            get { return s_instance; }
        }

        public static string FileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelsaRen", "ApplicationOptions.xml"); }
        }

        /// <summary>
        /// Reads the saved options; a first start keeps the defaults
        /// </summary>
        public void Load()
        {
            if (!File.Exists(FileName))
                return;
            try
            {
                using (var reader = File.OpenRead(FileName))
                {
                    // Load runs on an instance but swaps the static one, so any caller still
                    // holding the old Instance keeps the old values.
                    s_instance = (ApplicationOptions)new XmlSerializer(typeof(ApplicationOptions)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException e)
            {
                Logger.Exception(e);
            }
        }
    }

    /// <summary>
    /// A name for a server connection
    /// </summary>
    public class Alias
    {
        public string Name { get; set; }

        public string ServerName { get; set; }

        public static List<Alias> Aliases { get; private set; } = new List<Alias>();

        public static string FileName
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "SelsaRen", ProductInfo.Instance.ProductName, "Aliases.xml");
            }
        }

        public static void Load()
        {
            // Aliases is reset before the file check, so a missing or unreadable file leaves an
            // empty list rather than the earlier one.
            Aliases = new List<Alias>();
            if (!File.Exists(FileName))
                return;
            try
            {
                using (var reader = File.OpenRead(FileName))
                {
                    Aliases = (List<Alias>)new XmlSerializer(typeof(List<Alias>)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException e)
            {
                Logger.Exception(e);
            }
        }

        public static void Save()
        {
            // Creates the product folder first, because File.Create fails when the directory is
            // missing. File.Create replaces any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using (var writer = File.Create(FileName))
            {
                new XmlSerializer(typeof(List<Alias>)).Serialize(writer, Aliases);
            }
        }

        public override string ToString()
        {
            // Returns Name, which may be null.
            return Name;
        }
    }
}
