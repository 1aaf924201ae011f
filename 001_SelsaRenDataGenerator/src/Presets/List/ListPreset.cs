/*
 * Holds a fixed list of values of type T and turns it into either an XML description or a
 * generator that draws from that list. ExportToXml takes the XML document built by the base class,
 * tags its first element with the value type and the fill kind "LIST", and adds one VALUE element
 * whose LIST attribute holds every item joined by the separator. CreateGenerator picks a concrete
 * list generator by the runtime type of T and hands it the preset's Count and a converted copy of
 * the items. Both methods read the same item list, so changes made through Items show up in later
 * calls.
 */
using SelsaRen.DataGenerator.Generators;
using Microsoft.SqlServer.Types;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace SelsaRen.DataGenerator.Presets.List
{
    /// <summary>
    /// Preset whose values come from an explicit list rather than a range; T must be one of the
    /// types matched in CreateGenerator or generator creation throws.
    /// </summary>
    public class ListPreset<T> : BasePreset
    {
        /// <summary>
        /// Joins items in the exported LIST attribute, for example items 1, 2 and 3 become "1|2|3".
        /// </summary>
        public const char Separator = '|';
        List<T> m_items;

        public ListPreset(int count, string name) : base(count, name)
        {
            m_items = new List<T>();
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later edits to that list change what
        /// this preset exports and generates.
        /// </summary>
        public ListPreset(int count, List<T> items, string name) : base(count, name)
        {
            m_items = items;
        }

        /// <summary>
        /// Indexes straight into the list, so an index outside 0..Count-1 of the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T Item(int i)
        {
            return m_items[i];
        }

        public List<T> Items
        {
            get
            {
                return m_items;
            }
            set
            {
                m_items = value;
            }
        }

        /// <summary>
        /// Any file argument passed here is ignored by the base call, which gets null; this method
        /// does its own saving after adding the list data.
        /// </summary>
        public override XmlDocument ExportToXml(string file)
        {
            XmlDocument xdoc = base.ExportToXml(null);

            // Attributes is null for nodes that are not elements, so the TYPE and FILLTYPE tags
            // are skipped in that case instead of throwing.
            XmlAttributeCollection attrColl = xdoc.LastChild.FirstChild.Attributes;
            if (attrColl != null)
            {
                attrColl.Append(xdoc.CreateAttribute("TYPE"));
                attrColl["TYPE"].Value = PresetConstants.ParseType(typeof(T));

                attrColl.Append(xdoc.CreateAttribute("FILLTYPE"));
                attrColl["FILLTYPE"].Value = "LIST";
            }

            // Parameter values go under the first child of the element tagged above; the VALUE
            // element is appended after whatever the base class put there.
            XmlNode parsNode = xdoc.LastChild.FirstChild.FirstChild;

            XmlNode listNode = xdoc.CreateNode("element", "VALUE", xdoc.NamespaceURI);
            listNode.Attributes.Append(xdoc.CreateAttribute("LIST"));
            listNode.Attributes["LIST"].Value = ItemsToString();
            parsNode.AppendChild(listNode);
            
            // Null, empty and whitespace-only names all skip saving; the document is returned
            // either way.
            if (!string.IsNullOrWhiteSpace(file))
            {
                xdoc.Save(file);
            }

            return xdoc;
        }

        /// <summary>
        /// Each branch turns the items into the generator's element type with Convert and the
        /// invariant culture; ToList makes a new list, so the generator keeps a snapshot and later
        /// edits to Items do not reach it.
        /// </summary>
        public override IGenerator CreateGenerator()
        {
            if (typeof(T) == typeof(int))
            {
                return new IntListGenerator()
                {
                    Count = this.Count,
                    Values = this. m_items.Select(i => Convert.ToInt32(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            if (typeof(T) == typeof(long))
            {
                return new BigIntListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => Convert.ToInt64(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            if (typeof(T) == typeof(short))
            {
                return new SmallIntListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => Convert.ToInt16(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            if (typeof(T) == typeof(byte))
            {
                return new TinyIntListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => Convert.ToByte(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            if (typeof(T) == typeof(float))
            {
                return new RealListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => Convert.ToSingle(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            if (typeof(T) == typeof(double))
            {
                return new FloatListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => Convert.ToDouble(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            // ToString on a null item throws NullReferenceException here, unlike the Convert
            // branches.
            if (typeof(T) == typeof(string))
            {
                return new VarCharListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => i.ToString()).ToList()
                };
            }

            if (typeof(T) == typeof(DateTime))
            {
                return new DateTimeListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => Convert.ToDateTime(i, CultureInfo.InvariantCulture)).ToList()
                };
            }

            // Decimal and money lists are rejected outright, even though RandomPreset supports
            // both types.
            if (typeof(T) == typeof(SqlDecimal))
            {
                throw new NotSupportedException("Non-supported base type.");
            }

            if (typeof(T) == typeof(SqlMoney))
            {
                throw new NotSupportedException("Non-supported base type.");
            }

            // Items are turned into text and parsed as well-known text; text that does not parse
            // makes creation throw.
            if (typeof(T) == typeof(SqlGeography))
            {
                return new GeographyListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => SqlGeography.Parse(i.ToString())).ToList()
                };
            }

            if (typeof(T) == typeof(SqlGeometry))
            {
                return new GeometryListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => SqlGeometry.Parse(i.ToString())).ToList()
                };
            }

            // The generator receives System.Guid values, parsed from each item's text form.
            if (typeof(T) == typeof(SqlGuid))
            {
                return new UniqueIdentifierListGenerator()
                {
                    Count = this.Count,
                    Values = this.m_items.Select(i => System.Guid.Parse(i.ToString())).ToList()
                };
            }

            throw new NotSupportedException("Non-supported base type.");
        }

        /// <summary>
        /// Writes each item followed by the separator, then drops the last character; for [1, 2, 3]
        /// this builds "1|2|3|" and returns "1|2|3". A null item formats as an empty string.
        /// </summary>
        private string ItemsToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (T item in m_items)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", item);
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", Separator);
            }
            // Guards the trim so an empty list returns "" rather than failing on Remove(-1, 1).
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
