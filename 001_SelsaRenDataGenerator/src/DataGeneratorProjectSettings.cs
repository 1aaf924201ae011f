using System.Collections.Generic;

namespace SelsaRen.DataGenerator
{
    /// <summary>
    /// Name/value pairs of project settings handed to every output generator
    /// </summary>
    public class DataGeneratorProjectSettings : Dictionary<string, string>
    {
        public static readonly DataGeneratorProjectSettings DEFAULT = new DataGeneratorProjectSettings();
    }
}
