/*
 * Reads a preset XML file and builds a typed IPreset from it. Parse walks a fixed node path. The
 * root element's first child is the preset node, which carries the NAME, TYPE and FILLTYPE
 * attributes. That node's first child holds the value nodes, and the first value node carries
 * COUNT. FILLTYPE picks one of three helpers, and each helper maps TYPE to a CLR type through
 * PresetConstants.ParseType, then branches on that type to read the first attribute of the second
 * and third value nodes. Most numeric, boolean and date text is parsed with the invariant culture,
 * so a file reads the same whatever the machine's locale.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using SelsaRen.DataGenerator.Presets.Incremental;
using SelsaRen.DataGenerator.Presets.List;
using SelsaRen.DataGenerator.Presets.Random;
using Microsoft.SqlServer.Types;

namespace SelsaRen.DataGenerator.Presets
{
    /// <summary>
    /// Holds no state: every method is static and works only on its arguments and the XmlDocument
    /// it creates per call.
    /// </summary>
    public static class PresetXmlParser
    {
        /// <summary>
        /// Parse an xml to preset
        /// </summary>
        public static IPreset Parse(string file)
        {
            // With XmlResolver set to null, the loader does not fetch external resources such as
            // DTDs or entities that the file refers to.
            var doc = new XmlDocument { XmlResolver = null };
            // Load throws if the file cannot be opened or is not well-formed XML, before any
            // preset parsing starts.
            doc.Load(file);

            // The code expects the root element to be the document's last node, with the preset
            // element as its first child. A node after the root, such as a trailing comment, would
            // leave FirstChild null here.
            var node = doc.LastChild.FirstChild;
            // Index 0 of this list is the node carrying COUNT. Indexes 1 and 2 hold the
            // type-specific data, which the helpers read by position through Attributes[0], so
            // attribute order matters, not attribute names.
            var values = doc.LastChild.FirstChild.FirstChild.ChildNodes;

            // The attribute indexer returns null for a missing attribute, so a file without NAME,
            // TYPE or FILLTYPE fails with a NullReferenceException rather than
            // InvalidDataException.
            var name = node.Attributes["NAME"].Value;
            // The node.FirstChild.FirstChild path reaches the same node as values[0]. The value
            // must fit Int32: "3000000000" throws OverflowException, and "1,000" throws
            // FormatException under the invariant culture.
            int count = int.Parse(node.FirstChild.FirstChild.Attributes["COUNT"].Value, CultureInfo.InvariantCulture);
            var type = node.Attributes["TYPE"].Value;

            // The string switch is case-sensitive, so "list" or "Random" falls to the default
            // branch.
            switch (node.Attributes["FILLTYPE"].Value)
            {
                case "LIST":
                    // A list preset uses only the first attribute of values[1], a single string
                    // holding every element separated by '|'.
                    return ParseAsListPreset(PresetConstants.ParseType(type), count, name, values[1].Attributes[0].Value);
                case "RANDOM":
                    return ParseAsRandomPreset(PresetConstants.ParseType(type), count, name, values);
                case "INCREMENTAL":
                    return ParseAsIncrementalPreset(PresetConstants.ParseType(type), count, name, values);
                default:
                    // Reached for any unrecognised FILLTYPE value. An unsupported TYPE is reported
                    // separately by the helpers as NotSupportedException.
                    throw new InvalidDataException("Wrong or corrupted preset file.");
            }
        }

        /// <summary>
        /// Splits elements on '|' and converts each piece to the requested type, so "3|7|9" with
        /// type int yields the list [3, 7, 9]. There is no escaping, so a string element cannot
        /// contain '|'. An empty elements string splits into one empty piece: for string that is a
        /// one-item list, and for the converted types the conversion throws FormatException.
        /// </summary>
        private static IPreset ParseAsListPreset(Type type, int count, string presetName, string elements)
        {
            // Types are compared by exact equality, so only these listed types are accepted; a
            // nullable type such as int? reaches the final throw.
            if (type == typeof(bool))
            {
                // Convert.ToBoolean accepts "True" or "false" in any letter case but not "1" or
                // "0".
                var listElements = elements.Split('|').Select(i => Convert.ToBoolean(i, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<bool>(count, listElements, presetName);
            }
            if (type == typeof(byte))
            {
                var listElements = elements.Split('|').Select(s => Convert.ToByte(s, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<byte>(count, listElements, presetName);
            }
            if (type == typeof(short))
            {
                var listElements = elements.Split('|').Select(s => Convert.ToInt16(s, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<short>(count, listElements, presetName);
            }
            if (type == typeof(int))
            {
                var listElements = elements.Split('|').Select(s => Convert.ToInt32(s, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<int>(count, listElements, presetName);
            }
            if (type == typeof(long))
            {
                var listElements = elements.Split('|').Select(s => Convert.ToInt64(s, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<long>(count, listElements, presetName);
            }
            if (type == typeof(float))
            {
                var listElements = elements.Split('|').Select(i => Convert.ToSingle(i, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<float>(count, listElements, presetName);
            }
            if (type == typeof(double))
            {
                var listElements = elements.Split('|').Select(i => Convert.ToDouble(i, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<double>(count, listElements, presetName);
            }
            if (type == typeof(SqlMoney))
            {
                // SqlMoney.Parse takes a string and can be passed as a method group. Unlike the
                // Convert branches, no culture is passed here.
                var listElements = elements.Split('|').Select(SqlMoney.Parse).ToList();
                return new ListPreset<SqlMoney>(count, listElements, presetName);
            }
            if (type == typeof(SqlDecimal))
            {
                var listElements = elements.Split('|').Select(SqlDecimal.Parse).ToList();
                return new ListPreset<SqlDecimal>(count, listElements, presetName);
            }
            if (type == typeof(string))
            {
                // String elements are kept exactly as written, including surrounding spaces and
                // empty pieces.
                var listElements = elements.Split('|').ToList();
                return new ListPreset<string>(count, listElements, presetName);
            }
            if (type == typeof(DateTime))
            {
                var listElements = elements.Split('|').Select(i => Convert.ToDateTime(i, CultureInfo.InvariantCulture)).ToList();
                return new ListPreset<DateTime>(count, listElements, presetName);
            }
            if (type == typeof(SqlGeography))
            {
                // SqlGeography.Parse takes a SqlString, not a string, so a lambda is needed for
                // the implicit string-to-SqlString conversion that a method group would not get.
                // The same applies to the SqlGeometry and SqlHierarchyId branches.
                var listElements = elements.Split('|').Select(s => SqlGeography.Parse(s)).ToList();
                return new ListPreset<SqlGeography>(count, listElements, presetName);
            }
            if (type == typeof(SqlGeometry))
            {
                var listElements = elements.Split('|').Select(s => SqlGeometry.Parse(s)).ToList();
                return new ListPreset<SqlGeometry>(count, listElements, presetName);
            }
            if (type == typeof(SqlGuid))
            {
                var listElements = elements.Split('|').Select(SqlGuid.Parse).ToList();
                return new ListPreset<SqlGuid>(count, listElements, presetName);
            }
            if (type == typeof(SqlHierarchyId))
            {
                var listElements = elements.Split('|').Select(s => SqlHierarchyId.Parse(s)).ToList();
                return new ListPreset<SqlHierarchyId>(count, listElements, presetName);
            }
            // SqlHierarchyId is accepted only here. The random and incremental helpers have no
            // branch for it and throw this same exception.
            throw new NotSupportedException("non - supported preset type.");
        }

        /// <summary>
        /// Parse given data as random preset. 
        /// </summary>
        private static IPreset ParseAsRandomPreset(Type type, int count, string presetName, XmlNodeList values)
        {
            // For random presets, values[1] is the lower bound and values[2] the upper bound. The
            // constructor takes them as (min, count, max, name), an order that differs from
            // IncrementalPreset's (min, inc, count, name).
            if (type == typeof(bool))
            {
                var min = Convert.ToBoolean(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToBoolean(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<bool>(min, count, max, presetName);
            }
            if (type == typeof(byte))
            {
                var min = Convert.ToByte(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToByte(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<byte>(min, count, max, presetName);
            }
            if (type == typeof(short))
            {
                var min = Convert.ToInt16(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToInt16(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<short>(min, count, max, presetName);
            }
            if (type == typeof(int))
            {
                var min = Convert.ToInt32(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToInt32(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<int>(min, count, max, presetName);
            }
            if (type == typeof(long))
            {
                var min = Convert.ToInt64(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToInt64(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<long>(min, count, max, presetName);
            }
            if (type == typeof(float))
            {
                var min = Convert.ToSingle(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToSingle(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<float>(min, count, max, presetName);
            }
            if (type == typeof(double))
            {
                var min = Convert.ToDouble(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToDouble(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<double>(min, count, max, presetName);
            }
            if (type == typeof(SqlMoney))
            {
                var min = SqlMoney.Parse(values[1].Attributes[0].Value);
                var max = SqlMoney.Parse(values[2].Attributes[0].Value);
                return new RandomPreset<SqlMoney>(min, count, max, presetName);
            }
            if (type == typeof(SqlDecimal))
            {
                // These bounds go through System.Decimal and then convert to SqlDecimal, so they
                // are limited to decimal's range and precision. The list branch, by contrast, uses
                // SqlDecimal.Parse directly.
                var min = (SqlDecimal)Convert.ToDecimal(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = (SqlDecimal)Convert.ToDecimal(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<SqlDecimal>(min, count, max, presetName);
            }
            if (type == typeof(string))
            {
                // String, SqlGeography and SqlGeometry presets need more than two bounds, so the
                // whole node list is handed to the type's own ParseFromXmlNodes, which defines the
                // layout it expects.
                return VarCharRandomPreset.ParseFromXmlNodes(values, presetName, count);
            }
            if (type == typeof(DateTime))
            {
                var min = Convert.ToDateTime(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var max = Convert.ToDateTime(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new RandomPreset<DateTime>(min, count, max, presetName);
            }
            if (type == typeof(SqlGeography))
            {
                return SqlGeographyRandomPreset.ParseFromXmlNodes(values, presetName, count);
            }
            if (type == typeof(SqlGeometry))
            {
                return SqlGeometryRandomPreset.ParseFromXmlNodes(values, presetName, count);
            }
            if (type == typeof(SqlGuid))
            {
                // SqlGuid bounds are parsed without a culture, because GUID text has no
                // locale-dependent form.
                var min = SqlGuid.Parse(values[1].Attributes[0].Value);
                var max = SqlGuid.Parse(values[2].Attributes[0].Value);
                return new RandomPreset<SqlGuid>(min, count, max, presetName);
            }
            // Types without a branch here, including SqlHierarchyId, end in NotSupportedException.
            throw new NotSupportedException("non - supported preset type.");
        }

        /// <summary>
        /// Parse given data as incremental preset. 
        /// </summary>
        private static IPreset ParseAsIncrementalPreset(Type type, int count, string presetName, XmlNodeList values)
        {
            // For incremental presets, values[1] is the start value and values[2] the step, each
            // parsed into the preset's own type.
            if (type == typeof(bool))
            {
                var min = Convert.ToBoolean(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToBoolean(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<bool>(min, inc, count, presetName);
            }
            if (type == typeof(byte))
            {
                var min = Convert.ToByte(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToByte(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<byte>(min, inc, count, presetName);
            }
            if (type == typeof(short))
            {
                var min = Convert.ToInt16(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToInt16(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<short>(min, inc, count, presetName);
            }
            if (type == typeof(int))
            {
                var min = Convert.ToInt32(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToInt32(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<int>(min, inc, count, presetName);
            }
            if (type == typeof(long))
            {
                var min = Convert.ToInt64(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToInt64(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<long>(min, inc, count, presetName);
            }
            if (type == typeof(float))
            {
                var min = Convert.ToSingle(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToSingle(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<float>(min, inc, count, presetName);
            }
            if (type == typeof(double))
            {
                var min = Convert.ToDouble(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = Convert.ToDouble(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<double>(min, inc, count, presetName);
            }
            if (type == typeof(SqlMoney))
            {
                var min = SqlMoney.Parse(values[1].Attributes[0].Value);
                var inc = SqlMoney.Parse(values[2].Attributes[0].Value);
                return new IncrementalPreset<SqlMoney>(min, inc, count, presetName);
            }
            if (type == typeof(SqlDecimal))
            {
                var min = (SqlDecimal)Convert.ToDecimal(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                var inc = (SqlDecimal)Convert.ToDecimal(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<SqlDecimal>(min, inc, count, presetName);
            }
            if (type == typeof(string))
            {
                return VarCharIncrementalPreset.ParseFromXmlNodes(values, presetName, count);
            }
            if (type == typeof(DateTime))
            {
                var min = Convert.ToDateTime(values[1].Attributes[0].Value, CultureInfo.InvariantCulture);
                // The step is parsed as a full DateTime value, not as a TimeSpan, and passed to
                // the preset as its increment.
                var inc = Convert.ToDateTime(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);
                return new IncrementalPreset<DateTime>(min, inc, count, presetName);
            }
            if (type == typeof(SqlGeography))
            {
                return SqlGeographyIncrementalPreset.ParseFromXmlNodes(values, presetName, count);
            }
            if (type == typeof(SqlGeometry))
            {
                return SqlGeometryIncrementalPreset.ParseFromXmlNodes(values, presetName, count);
            }
            if (type == typeof(SqlGuid))
            {
                SqlGuid.Parse(values[1].Attributes[0].Value);
                // The GUID step is read as a byte, so it must be between 0 and 255; "256" throws
                // OverflowException.
                var inc = byte.Parse(values[2].Attributes[0].Value, CultureInfo.InvariantCulture);

                // The step is assigned through the Increment property after construction, because
                // this preset's constructor takes only count and name.
                var preset = new UniqueIdentifierIncrementalPreset(count, presetName)
                {
                    Increment = inc
                };
                return preset;
            }
            // Reached for any type that none of the branches above matched.
            throw new NotSupportedException("non - supported preset type.");
        }
    }
}
