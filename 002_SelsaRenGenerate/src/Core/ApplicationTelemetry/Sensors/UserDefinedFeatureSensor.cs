/*
 * Collects the public property values of a generator by reflection and reports them, with the
 * generator's runtime type name, as a feature-click telemetry event under the export category.
 * SendMetric builds the dictionary first, then passes it to the shared Telemetry instance.
 */
using SelsaRen.DataGenerator.Generators;
using SelsaRen.Common.ReactiveTelemetry;
using System.Reflection;
using System.Collections.Generic;
using SelsaRen.Generate.Properties;

namespace SelsaRen.Generate.Core.ApplicationTelemetry.Sensors
{
    public static class UserDefinedFeatureSensor
    {
        public static void SendMetric(IGenerator generator)
        {
            var dictionary = PopulateDictionary(generator);
            Telemetry.Instance.FeatureClick(TelemetryStrings.FeatureCategoryExport, TelemetryStrings.FeatureNameUserDefinedGenerator, dictionary);
        }

        static Dictionary<string, string> PopulateDictionary(IGenerator generator)
        {
            // GetProperties with no binding flags returns only the public properties of the
            // runtime type, including inherited ones.
            var props = generator.GetType().GetProperties();

            // The type name is added before the loop, so a generator property also named
            // GeneratorType would make Add throw on the duplicate key.
            var dictionary = new Dictionary<string, string>() { { "GeneratorType", generator.GetType().ToString() } };

            foreach (var property in props)
            {
                var value = property.GetValue(generator);
                // A null property value is stored as a null entry rather than skipped.
                dictionary.Add(property.Name, value == null ? null : value.ToString());
            }

            return dictionary;
        }
    }
}
