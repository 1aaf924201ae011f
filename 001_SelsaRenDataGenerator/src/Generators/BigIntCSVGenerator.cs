/*
 * Converts one text field from a CSV source into the value type of a SQL column generator, with
 * each class overriding BaseCSVGenerator's GetValue. Most trim the field, parse with the invariant
 * culture and, when parsing fails, log at Info level and return a fallback value instead of
 * throwing. The fallback differs by class: zero, false, an empty or default struct, null, or the
 * current time for dates. FromHex is internal and static, so it needs no generator instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class BigIntCSVGenerator : BaseCSVGenerator<long>
    {
        protected override long GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // The default integer style allows only surrounding whitespace, a sign and digits,
                // so "12.5", "1,000" or an out-of-range value ends in the catch, and 0 is
                // returned.
                return long.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"long\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0L;
        }
    }

    [Serializable]
    public class BitCSVGenerator : BaseCSVGenerator<bool>
    {
        protected override bool GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                int v = 0;
                // Integer text is tried first: "0" gives false and any other integer such as "2"
                // or "-1" gives true. Otherwise "True" or "false" is parsed without regard to
                // case, and text like "yes" falls into the catch and gives false.
                if (Int32.TryParse(src, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                {
                    return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
                }
                return Convert.ToBoolean(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"bool\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return false;
        }
    }

    [Serializable]
    public class HierarchyIdCSVGenerator : BaseCSVGenerator<Microsoft.SqlServer.Types.SqlHierarchyId>
    {
        protected override Microsoft.SqlServer.Types.SqlHierarchyId GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // Parses the textual path form, such as "/1/2/"; on failure a default
                // SqlHierarchyId is returned.
                return Microsoft.SqlServer.Types.SqlHierarchyId.Parse(src);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"SqlHierarchyId\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return new Microsoft.SqlServer.Types.SqlHierarchyId();
        }
    }

    [Serializable]
    public class XmlCSVGenerator : BaseCSVGenerator<System.Xml.XmlDocument>
    {
        protected override System.Xml.XmlDocument GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                xd.XmlResolver = null;
                // Loads the untrimmed item with a null XmlResolver, so no external DTDs or
                // entities are fetched; on failure null is returned rather than an empty document.
                xd.LoadXml(item);
                return xd;
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"Guid\" XmlDocument from source"), Logging.LogLevel.Info);
            }
            return null;
        }
    }

    [Serializable]
    public class VarCharCSVGenerator : BaseCSVGenerator<string>
    {
        protected override string GetValue(string item)
        {
            // Returned as is, without trimming, so leading and trailing spaces are kept.
            return item;
        }
    }

    [Serializable]
    public class VarBinaryCSVGenerator : BaseCSVGenerator<byte[]>
    {
        protected override byte[] GetValue(string item)
        {
            return FromHex(item);
        }

        internal static byte[] FromHex(string item)
        {
            List<byte> bytes = new List<byte>();
            // Reads two characters at a time: "0AFF" gives 0x0A and 0xFF. A pair that is not hex
            // is logged and skipped, so "ZZ01" gives just 0x01. With odd length, the last
            // Substring throws and is skipped too, so "ABC" gives only 0xAB.
            for (int i = 0; i < item.Length; i += 2)
            {
                try
                {
                    bytes.Add(Byte.Parse(item.Substring(i, 2), System.Globalization.NumberStyles.HexNumber));
                }
                catch
                {
                    Logging.Log.d(string.Format("Error parsing byte array source"), Logging.LogLevel.Info);
                }
            }
            return bytes.ToArray();
        }
    }

    [Serializable]
    public class UniqueIdentifierCSVGenerator : BaseCSVGenerator<Guid>
    {
        protected override Guid GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // The Guid constructor accepts the usual forms, such as 32 hex digits with or
                // without hyphens and braces; failure gives the empty Guid.
                return new Guid(src);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"Guid\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return new Guid();
        }
    }

    [Serializable]
    public class TinyIntCSVGenerator : BaseCSVGenerator<byte>
    {
        protected override byte GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // Only 0 to 255 parse; "256" or "-1" overflows into the catch and gives 0.
                return Byte.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"byte\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0;
        }
    }

    [Serializable]
    public class SmallIntCSVGenerator : BaseCSVGenerator<System.Int16>
    {
        protected override System.Int16 GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // Values outside −32768 to 32767 overflow into the catch and give 0.
                return System.Int16.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"short\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0;
        }
    }

    [Serializable]
    public class RealCSVGenerator : BaseCSVGenerator<float>
    {
        protected override float GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // The default float style allows thousands separators, so under the invariant
                // culture "1,5" is read as 15, while "1.5" is read as 1.5.
                return float.Parse(src, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Logging.Log.d(string.Format("Error parsing to \"float\" from \"{0}\"", src), Logging.LogLevel.Info);
            }

            return 0f;
        }
    }

    [Serializable]
    public class IntCSVGenerator : BaseCSVGenerator<int>
    {
        protected override int GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                return int.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"int\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0;
        }
    }

    [Serializable]
    public class FloatCSVGenerator : BaseCSVGenerator<double>
    {
        protected override double GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // The same number rules as the float generator apply, so a comma is taken as a
                // group separator, not a decimal point.
                return Double.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"double\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0.0;
        }
    }

    [Serializable]
    public class DateTimeCSVGenerator : BaseCSVGenerator<DateTime>
    {
        protected override DateTime GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // With the invariant culture, slash-separated dates are read month first.
                return DateTime.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                string msg = String.Format("{0} value from CSV file (e.g. \"{1}\") cannot be converted to datetime data type", src.GetType().Name, src.ToString());
                Logging.Log.d(msg, Logging.LogLevel.Info);
                // Besides logging, the message is stored in Parsing.DataException, and the current
                // time is returned, so each failed field gets a different value.
                DataSource.Parsing.DataException = new Exception(msg);
            }
            return DateTime.Now;
        }
    }
}
