using System;
using System.Linq;
using SelsaRen.Activation;
using System.Reflection;
using SelsaRen.Common.Logging;
using SelsaRen.Generate.Properties;
using SelsaRen.Common.BusinessLogic;
using System.Windows.Forms;
using SelsaRen.Common.UI;
using System.IO;
using SelsaRen.Common.Misc;
namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// Product information for the Generate application, reached through the lazily created
    /// Instance singleton.
    /// </summary>
    public class GenerateInfo: IProductInfo
    {
        #region Constants

        
        /// <summary>
        /// Name of the local manifest location, that can be used for manifest testing
        /// </summary>
        public const string TEST_MANIFEST_FILE = "manifest.txt";

        /// <summary>
        /// Web location for manifest file, which should be used for checking for updates
        /// online
        /// </summary>
        public const string MANIFEST_LOCATION =
            "http://updates.example/manifest/generate/manifest.xml";
        
        #endregion
        static Assembly s_assembly;
        static GenerateInfo s_instance = null;
        private ActivationManager m_activationManager;
        /// <summary>
        /// Instance provided to the user
        /// </summary>
        public static GenerateInfo Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GenerateInfo();
                    // s_instance is assigned first, so this nested read of Instance returns it
                    // rather than creating a second object.
                    Instance.SetApplicationAssembly(Assembly.GetExecutingAssembly());
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Getter for product name
        /// </summary>
        public override string ProductName
        {
            get
            {
                // Reads this executing assembly, not the one passed to SetApplicationAssembly, and
                // yields an empty name when no AssemblyProductAttribute is present.
                object[] s = Assembly.GetExecutingAssembly().GetCustomAttributes(
                           typeof(AssemblyProductAttribute), false);
                if (s.Length == 0)
                {
                    return "";
                }
                else
                {
                    return ((AssemblyProductAttribute)s[0]).Product;
                }
            }
        }

        /// <summary>
        /// Wrapper for ActivationManager
        /// </summary>
        public ActivationManager ActivationManagerWrapper
        {
            get { return m_activationManager; }
        }

        /// <summary>
        /// Will return value if product is activated or not
        /// </summary>
        public bool isAppActivated
        {
            get;
            private set;
        }

        /// <summary>
        /// This property will return the location of the manifest file, read from the local
        /// test manifest file when it exists, otherwise the default web location.
        /// </summary>
        public override string UpdateManifestLocation
        {
            get
            {
                try
                {
                    //Check for local file
                    var manifestPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                        "\\" + TEST_MANIFEST_FILE;
                    // A manifest.txt beside the assembly overrides the web location for testing.
                    if (File.Exists(manifestPath))
                    {
                        // The whole file text is returned untrimmed as the location, so the file
                        // should hold just the address.
                        return File.ReadAllText(manifestPath);
                    }
                }
                catch (Exception e)
                {
                    // Any failure reading the test file is only logged, and the web location is
                    // used instead.
                    Logger.Info(GuiStrings.ERROR_WHILE_RETRIEVING_TEST_MANIFEST_LOCATION_X, e.Message);
                }
                return MANIFEST_LOCATION;
            }
        }

        public void SetApplicationAssembly(Assembly asm)
        {
            s_assembly = asm;
        }

        /// <summary>
        /// Version of the application, taken from the assembly version.
        /// </summary>
        public override Version Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public GenerateInfo()
        {
            // ActivationManagerWrapper returns null from a fresh instance, since the manager
            // starts unset.
            m_activationManager = null;
        }

    }


}
