namespace SelsaRen.Generate.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class TelemetryStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelsaRen.Generate.Properties.TelemetryStrings", typeof(TelemetryStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static string FeatureCategoryDataGeneration {
            get {
                return ResourceManager.GetString("FeatureCategoryDataGeneration", Culture);
            }
        }
        
        internal static string FeatureCategoryExport {
            get {
                return ResourceManager.GetString("FeatureCategoryExport", Culture);
            }
        }
        
        internal static string FeatureNameExportToCsv {
            get {
                return ResourceManager.GetString("FeatureNameExportToCsv", Culture);
            }
        }
        
        internal static string FeatureNameExportToExcel {
            get {
                return ResourceManager.GetString("FeatureNameExportToExcel", Culture);
            }
        }
        
        internal static string FeatureNameExportToJson {
            get {
                return ResourceManager.GetString("FeatureNameExportToJson", Culture);
            }
        }
        
        internal static string FeatureNameExportToSql {
            get {
                return ResourceManager.GetString("FeatureNameExportToSql", Culture);
            }
        }
        
        internal static string FeatureNameExportToXml {
            get {
                return ResourceManager.GetString("FeatureNameExportToXml", Culture);
            }
        }
        
        internal static string FeatureNameGenerators {
            get {
                return ResourceManager.GetString("FeatureNameGenerators", Culture);
            }
        }
        
        internal static string FeatureNameUserDefinedGenerator {
            get {
                return ResourceManager.GetString("FeatureNameUserDefinedGenerator", Culture);
            }
        }
    }
}
