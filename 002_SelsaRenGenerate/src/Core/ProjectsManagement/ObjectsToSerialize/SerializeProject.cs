using SelsaRen.Generate.Core.Objects;

namespace SelsaRen.Generate.Core.ProjectsManagement.ObjectsToSerialize
{
    /// <summary>
    /// A project file (.axgn): the connection, the database with its tables and the project's settings
    /// </summary>
    public class SerializeProject
    {
        public SerializeConnectionForm ConnectionForm { get; set; }

        public Database Db { get; set; }

        public bool FillEmptyTables { get; set; }

        public string ScriptOutputTemplate { get; set; }

        public AdditionalScriptService AdditionalScripts { get; set; } = AdditionalScriptService.Instance;
    }

    /// <summary>
    /// The connection of a project: the CurrentSession as XML
    /// </summary>
    public class SerializeConnectionForm
    {
        public string CurrentSession { get; set; }
    }
}
