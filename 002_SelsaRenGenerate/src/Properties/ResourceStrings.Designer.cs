namespace SelsaRen.Generate.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ResourceStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelsaRen.Generate.Properties.ResourceStrings", typeof(ResourceStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string SELSAREN_GENERATE {
            get {
                return ResourceManager.GetString("SELSAREN_GENERATE", resourceCulture);
            }
        }
        
        internal static string BottomBarCheckedNum {
            get {
                return ResourceManager.GetString("BottomBarCheckedNum", resourceCulture);
            }
        }
        
        internal static string BottomBarExcludedNum {
            get {
                return ResourceManager.GetString("BottomBarExcludedNum", resourceCulture);
            }
        }
        
        internal static string CannotLoadProject {
            get {
                return ResourceManager.GetString("CannotLoadProject", resourceCulture);
            }
        }
        
        internal static string CannotLoadTemplate {
            get {
                return ResourceManager.GetString("CannotLoadTemplate", resourceCulture);
            }
        }
        
        internal static string ChooseAliasTxt {
            get {
                return ResourceManager.GetString("ChooseAliasTxt", resourceCulture);
            }
        }
        
        internal static string ConnectingTxt {
            get {
                return ResourceManager.GetString("ConnectingTxt", resourceCulture);
            }
        }
        
        internal static string ConnectionFailedMsg {
            get {
                return ResourceManager.GetString("ConnectionFailedMsg", resourceCulture);
            }
        }
        
        internal static string CONTACT_US {
            get {
                return ResourceManager.GetString("CONTACT_US", resourceCulture);
            }
        }
        
        internal static string CsvFileTypeFilter {
            get {
                return ResourceManager.GetString("CsvFileTypeFilter", resourceCulture);
            }
        }
        
        internal static string CustomFormat12 {
            get {
                return ResourceManager.GetString("CustomFormat12", resourceCulture);
            }
        }
        
        internal static string CustomFormat24 {
            get {
                return ResourceManager.GetString("CustomFormat24", resourceCulture);
            }
        }
        
        internal static string DEFAULT_HELP_URL {
            get {
                return ResourceManager.GetString("DEFAULT_HELP_URL", resourceCulture);
            }
        }
        
        internal static string FileNameShouldBeSpecified {
            get {
                return ResourceManager.GetString("FileNameShouldBeSpecified", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidDataDefault {
            get {
                return ResourceManager.GetString("InvalidDataDefault", resourceCulture);
            }
        }
        
        internal static string Latitude_lblText {
            get {
                return ResourceManager.GetString("Latitude_lblText", resourceCulture);
            }
        }
        
        internal static string lblIncTextDec {
            get {
                return ResourceManager.GetString("lblIncTextDec", resourceCulture);
            }
        }
        
        internal static string lblIncTextInc {
            get {
                return ResourceManager.GetString("lblIncTextInc", resourceCulture);
            }
        }
        
        internal static string Longitude_lblText {
            get {
                return ResourceManager.GetString("Longitude_lblText", resourceCulture);
            }
        }
        
        internal static string NewProject {
            get {
                return ResourceManager.GetString("NewProject", resourceCulture);
            }
        }
        
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        internal static string NoAliasesFound {
            get {
                return ResourceManager.GetString("NoAliasesFound", resourceCulture);
            }
        }
        
        internal static string NoCompatibleColumns {
            get {
                return ResourceManager.GetString("NoCompatibleColumns", resourceCulture);
            }
        }
        
        internal static string NoCompatibleTables {
            get {
                return ResourceManager.GetString("NoCompatibleTables", resourceCulture);
            }
        }
        
        internal static string NoRecentProjects {
            get {
                return ResourceManager.GetString("NoRecentProjects", resourceCulture);
            }
        }
        
        internal static string PRODUCT_PAGE {
            get {
                return ResourceManager.GetString("PRODUCT_PAGE", resourceCulture);
            }
        }
        
        internal static string PROJECT_DEFAULTS_WITH_SPACE {
            get {
                return ResourceManager.GetString("PROJECT_DEFAULTS_WITH_SPACE", resourceCulture);
            }
        }
        
        internal static string PROJECT_EXT {
            get {
                return ResourceManager.GetString("PROJECT_EXT", resourceCulture);
            }
        }
        
        internal static string PROJECT_FILES_ALL_FILES {
            get {
                return ResourceManager.GetString("PROJECT_FILES_ALL_FILES", resourceCulture);
            }
        }
        
        internal static string RestrictionLarger {
            get {
                return ResourceManager.GetString("RestrictionLarger", resourceCulture);
            }
        }
        
        internal static string RestrictionSmaller {
            get {
                return ResourceManager.GetString("RestrictionSmaller", resourceCulture);
            }
        }
        
        internal static string Search_Folder_In_Separate_Line {
            get {
                return ResourceManager.GetString("Search_Folder_In_Separate_Line", resourceCulture);
            }
        }
        
        internal static string SpecifyFileName {
            get {
                return ResourceManager.GetString("SpecifyFileName", resourceCulture);
            }
        }
        
        internal static string SqlAuthCaption {
            get {
                return ResourceManager.GetString("SqlAuthCaption", resourceCulture);
            }
        }
        
        internal static string SUPPORT {
            get {
                return ResourceManager.GetString("SUPPORT", resourceCulture);
            }
        }
        
        internal static string TxtCannontBeEmpty {
            get {
                return ResourceManager.GetString("TxtCannontBeEmpty", resourceCulture);
            }
        }
        
        internal static string TxtNoWhiteSpace {
            get {
                return ResourceManager.GetString("TxtNoWhiteSpace", resourceCulture);
            }
        }
        
        internal static string UnableToCastQuery {
            get {
                return ResourceManager.GetString("UnableToCastQuery", resourceCulture);
            }
        }
        
        internal static string WinAuthCaption {
            get {
                return ResourceManager.GetString("WinAuthCaption", resourceCulture);
            }
        }
        
        internal static string X_Axis_lblText {
            get {
                return ResourceManager.GetString("X_Axis_lblText", resourceCulture);
            }
        }
        
        internal static string XmlFilePath {
            get {
                return ResourceManager.GetString("XmlFilePath", resourceCulture);
            }
        }
        
        internal static string Y_Axis_lblText {
            get {
                return ResourceManager.GetString("Y_Axis_lblText", resourceCulture);
            }
        }
    }
}
