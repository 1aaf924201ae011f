/*
 * Holds three independent boolean flags, all false until set.
 */
namespace SelsaRen.DataGenerator.Options
{
    public class CliSettings
    {
        public bool IsCliForce { get; set; }

        public bool IsCliExecution { get; set; }

        public bool FileExists { get; set; }
    }
}
