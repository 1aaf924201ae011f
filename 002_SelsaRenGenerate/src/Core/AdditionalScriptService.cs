using System.Xml.Serialization;
using SelsaRen.DataGenerator;

namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// The scripts a project runs before and after generating into the database: a script file, or a script kept in the project
    /// </summary>
    public class AdditionalScriptService
    {
        private static AdditionalScriptService s_instance;

        [XmlIgnore]
        public static AdditionalScriptService Instance
        {
            get { return s_instance ?? (s_instance = new AdditionalScriptService()); }
            set { s_instance = value; }
        }

        public ScriptType PreProcessingScriptType { get; set; } = ScriptType.None;

        public ScriptType PostProcessingScriptType { get; set; } = ScriptType.None;

        /// <summary>
        /// The file of the script run before generating
        /// </summary>
        public string PreGenerationScript { get; set; }

        /// <summary>
        /// The file of the script run after generating
        /// </summary>
        public string PostGenerationScript { get; set; }

        public string PreProcessingEmbeddedScript { get; set; }

        public string PostProcessingEmbeddedScript { get; set; }

        public bool IsNotExecutingPreGenerationScript { get; set; }

        public bool IsNotExecutingPostGenerationScript { get; set; }
    }
}
