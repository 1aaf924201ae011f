using System;

namespace SelsaRen.DataGenerator.Generators.IronPython.String
{
    /// <summary>
    /// Class for spport of Python script used in DateTimeOffset generators 
    /// Delivers the generators with flexibility of scripting and ability to generate
    /// other data sources in form of strings according to the scirpt.
    /// </summary>
    [Serializable()]
    public class DateTimeOffsetIronPythonGenerator : BaseIronPythonGenerator<DateTimeOffset>
    {
    }
}
