/*
 * Describes a value range of type T, from MinValue to MaxValue, for random data, and turns it into
 * either an XML description or a random generator. ExportToXml builds on the base document, tags
 * it with the value type and the fill kind "RANDOM", and appends one VALUE element for the minimum
 * and one for the maximum. CreateGenerator checks the runtime type of T and copies Count and the
 * two bounds, converted to the generator's own types, into a matching random generator. The bounds
 * are public and settable, so they can change between construction and either call.
 */
using SelsaRen.DataGenerator.Generators;
using Microsoft.SqlServer.Types;
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Xml;

namespace SelsaRen.DataGenerator.Presets.Random
{
    /// <summary>
    /// Sealed, unlike ListPreset, so the set of types it handles lies in this class alone.
    /// </summary>
    public sealed class RandomPreset<T> : BasePreset
    {
        /// <summary>
        /// Count sits between the two bounds in the argument list, so positional callers must pass
        /// (min, count, max, name).
        /// </summary>
        public RandomPreset(T minValue, int count, T maxValue, string name) : base(count, name)
        {
            // String, geometry and geography presets are refused at construction, before any bound
            // is stored.
            if (typeof(T) == typeof(string) || typeof(T) == typeof(SqlGeometry) || typeof(T) == typeof(SqlGeography))
            {
                throw new NotSupportedException("Use respective random generators");
            }

            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MaxValue { get; set; }
        public T MinValue { get; set; }

        /// <summary>
        /// The bounds are written in invariant-culture text so the exported numbers use '.' as the
        /// decimal mark whatever the machine's culture.
        /// </summary>
        public override XmlDocument ExportToXml(string file)
        {
            XmlDocument xdoc = base.ExportToXml(null);

            XmlAttributeCollection attrColl = xdoc.LastChild.FirstChild.Attributes;
            if (attrColl != null)
            {
                attrColl.Append(xdoc.CreateAttribute("TYPE"));
                attrColl["TYPE"].Value = PresetConstants.ParseType(typeof(T));

                attrColl.Append(xdoc.CreateAttribute("FILLTYPE"));
                attrColl["FILLTYPE"].Value = "RANDOM";
            }

            // Both VALUE elements go under the first child of the tagged element, after whatever
            // the base document already holds there.
            XmlNode parsNode = xdoc.LastChild.FirstChild.FirstChild;

            // Min and max each get their own VALUE element, each with one attribute, rather than
            // sharing a single element.
            XmlNode minNode = xdoc.CreateNode("element", "VALUE",
                xdoc.NamespaceURI);
            minNode.Attributes.Append(xdoc.CreateAttribute("MINVALUE"));
            minNode.Attributes["MINVALUE"].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MinValue);

            XmlNode maxNode = xdoc.CreateNode("element", "VALUE",
                xdoc.NamespaceURI);
            maxNode.Attributes.Append(xdoc.CreateAttribute("MAXVALUE"));
            maxNode.Attributes["MAXVALUE"].Value = string.Format(CultureInfo.InvariantCulture, "{0}", MaxValue);

            // Appended min first, then max, so readers see them in that order.
            parsNode.AppendChild(minNode);
            parsNode.AppendChild(maxNode);

            // Only null skips saving here; an empty or whitespace name still goes to
            // XmlDocument.Save, unlike ListPreset, which skips all of those.
            if (file != null)
            {
                xdoc.Save(file);
            }

            return xdoc;
        }    

        /// <summary>
        /// A generic T cannot be assigned to a concrete property directly, so each branch converts
        /// the bounds with Convert or a cast. The order of MinValue and MaxValue is passed as
        /// given, with no check here that min is not above max.
        /// </summary>
        public override IGenerator CreateGenerator()
        {
            if (typeof(T) == typeof(int))
            {
                return new IntRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToInt32(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToInt32(MaxValue, CultureInfo.InvariantCulture)
        };
            }

            if (typeof(T) == typeof(long))
            {
                return new BigIntRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToInt64(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToInt64(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(short))
            {
                return new SmallIntRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToInt16(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToInt16(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(byte))
            {
                return new TinyIntRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToByte(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToByte(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(float))
            {
                return new RealRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToSingle(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToSingle(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(double))
            {
                return new FloatRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToDouble(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(string))
            {
                return new VarCharRandomGenerator()
                {
                    Count = this.Count,
                    MinLength = Convert.ToInt32(MinValue, CultureInfo.InvariantCulture),
                    MaxLength = Convert.ToInt32(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            // DateTime ranges map to the datetime2 random generator.
            if (typeof(T) == typeof(DateTime))
            {
                return new DateTime2RandomGenerator()
                {
                    Count = this.Count,
                    MinValue = Convert.ToDateTime(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToDateTime(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            // Casting through object unboxes T, which at runtime is exactly SqlDecimal; .Value
            // then throws SqlNullValueException if a bound is SQL null.
            if (typeof(T) == typeof(SqlDecimal))
            {
                return new DecimalRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = ((SqlDecimal)(object)MinValue).Value,
                    MaxValue = ((SqlDecimal)(object)MaxValue).Value
                };
            }

            if (typeof(T) == typeof(SqlMoney))
            {
                return new MoneyRandomGenerator()
                {
                    Count = this.Count,
                    MinValue = ((SqlMoney)(object)MinValue).ToDouble(),
                    MaxValue = ((SqlMoney)(object)MaxValue).ToDouble()
                };
            }

            if (typeof(T) == typeof(SqlGeography))
            {
                return new GeographyRandomGenerator()
                {
                    Count = Count,
                    MinLatitude = Convert.ToDouble(MinValue, CultureInfo.InvariantCulture),
                    MaxLatitude = Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(SqlGeometry))
            {
                return new GeometryRandomGenerator()
                {
                    Count = Count,
                    MinX = Convert.ToDouble(MinValue, CultureInfo.InvariantCulture),
                    MaxX = Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture)
                };
            }

            if (typeof(T) == typeof(SqlGuid))
            {
                return new UniqueIdentifierRandomGenerator()
                {
                    Count = Count,
                    MinValue = Convert.ToInt32(MinValue, CultureInfo.InvariantCulture),
                    MaxValue = Convert.ToInt32(MaxValue, CultureInfo.InvariantCulture),
                };
            }

            // Any T not matched above, such as char or bool, ends here with NotSupportedException.
            throw new NotSupportedException("Non-supported base type.");
        }
    }
}
