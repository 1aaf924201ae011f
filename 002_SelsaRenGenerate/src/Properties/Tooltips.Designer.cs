namespace SelsaRen.Generate.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Tooltips {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelsaRen.Generate.Properties.Tooltips", typeof(Tooltips).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static string AuthorDesc {
            get {
                return ResourceManager.GetString("AuthorDesc", Culture);
            }
        }
        
        internal static string BatchingDesc {
            get {
                return ResourceManager.GetString("BatchingDesc", Culture);
            }
        }
        
        internal static string CheckMinMaxValue {
            get {
                return ResourceManager.GetString("CheckMinMaxValue", Culture);
            }
        }
        
        internal static string Connect_SQLScript_Desc {
            get {
                return ResourceManager.GetString("Connect_SQLScript_Desc", Culture);
            }
        }
        
        internal static string DateFormatDesc {
            get {
                return ResourceManager.GetString("DateFormatDesc", Culture);
            }
        }
        
        internal static string ExcelHeaderDesc {
            get {
                return ResourceManager.GetString("ExcelHeaderDesc", Culture);
            }
        }
        
        internal static string ExportDataAsArrayDesc {
            get {
                return ResourceManager.GetString("ExportDataAsArrayDesc", Culture);
            }
        }
        
        internal static string IncludeTransactionDesc {
            get {
                return ResourceManager.GetString("IncludeTransactionDesc", Culture);
            }
        }
        
        internal static string InsertIdentityDesc {
            get {
                return ResourceManager.GetString("InsertIdentityDesc", Culture);
            }
        }
        
        internal static string LegalDesc {
            get {
                return ResourceManager.GetString("LegalDesc", Culture);
            }
        }
        
        internal static string Postprocessing_scriptDesc {
            get {
                return ResourceManager.GetString("Postprocessing_scriptDesc", Culture);
            }
        }
        
        internal static string Preprocessing_scriptDesc {
            get {
                return ResourceManager.GetString("Preprocessing_scriptDesc", Culture);
            }
        }
    }
}
