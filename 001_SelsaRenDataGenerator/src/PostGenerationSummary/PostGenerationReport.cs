namespace SelsaRen.DataGenerator.PostGenerationSummary
{
    /// <summary>
    /// The outcome of a generation run as the command line reports it
    /// </summary>
    public class PostGenerationReport
    {
        public DatabaseReport DbReport { get; } = new DatabaseReport();
    }

    public class DatabaseReport
    {
        public bool Succeded { get; set; }
    }
}
