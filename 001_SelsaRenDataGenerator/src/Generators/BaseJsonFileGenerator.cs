/*
 * Collects string values from a JSON file and turns each into a typed value for a generated
 * column. The Method setting picks one of two ways to find values. Wildcard streams the file and
 * matches property names against a pattern. Path loads the whole document and evaluates
 * SearchValue as a JSON path. FillSrcValues stores the result, after ProcessShuffle, in srcValues.
 * Each subclass's GetValue converts one string to its target type, logging bad text and returning
 * a fallback such as 0, false or the current time; the date and time converters also put an
 * exception into Generators.DataSource.Parsing.DataException.
 */
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;

namespace SelsaRen.DataGenerator.Generators
{
    public abstract class BaseJsonFileGenerator<T> : BaseDataSourceGenerator<T, string>, IJsonFileGenerator
    {
        protected string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                if (fileName != value)
                {
                    fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }



        /// <summary>
        /// Chooses between the two search strategies; unlike FileName, Method and SearchValue raise
        /// no change notification.
        /// </summary>
        public JsonFileSearchMethod Method { get; set; }
        /// <summary>
        /// Holds a wildcard pattern over property names for Wildcard, or a JSON path expression for
        /// Path.
        /// </summary>
        public string SearchValue { get; set; }



        /// <summary>
        /// Dispatches on Method and reads the file again on every call. Any Method other than
        /// Wildcard or Path leaves the list empty, so srcValues ends up empty.
        /// </summary>
        internal string[] GetJsonFileData()
        {
            List<string> result = new List<string>();

            if (Method == JsonFileSearchMethod.Wildcard)
            {                
                result = getAllJsonValues();
            }
            else if (Method == JsonFileSearchMethod.Path)
            {
                result = getAllJsonPathes();
            }
            return ProcessShuffle(result);
        }

        protected override void FillSrcValues()
        {
            srcValues = GetJsonFileData();
        }

        public override string ToString()
        {
            return "JsonFile generator";
        }

        public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            base.SetValuesFromParent(generator, table, isNullable, isDbUnique);
            if (isDbUnique == false)
            {
                generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);
            }
            generator.GetType().GetProperty("Shuffle").SetValue(generator, table.Shuffle);
        }

        /// <summary>
        /// Reads the first token to learn whether the root is an array or an object, then loads the
        /// whole document. A file with no tokens gives an empty list. SelectTokens evaluates
        /// SearchValue as a JSON path, and only primitive matches are kept. For
        /// {"items":[{"id":1},{"id":2}]} and "$.items[*].id" the result is "1" and "2".
        /// </summary>
        private List<string> getAllJsonPathes()
        {
            List<string> list = new List<string>();
            using (StreamReader file = new StreamReader(FileName))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                if (!reader.Read())
                    return list;

                JContainer rootObject = null;
                // The switch handles array and object roots only. Load starts from the token
                // already read, which is why reader.Read() had to come first.
                switch (reader.TokenType)
                {
                    case JsonToken.StartArray:
                        rootObject = JArray.Load(reader);
                        break;
                    case JsonToken.StartObject:
                        rootObject = JObject.Load(reader);
                        break;
                }

                var tokens = rootObject.SelectTokens(SearchValue);
                if(tokens != null)
                {
                    foreach (var token in tokens)
                    {
                        // The as cast yields null for objects and arrays, and a JValue holding
                        // JSON null has a null Value; both are skipped.
                        var value = token as JValue;
                        if (value != null && value.Value != null)
                        {
                            list.Add(value.Value.ToString());
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Streams the file token by token without building a document. Each property name that
        /// matches SearchValue under PowerShell wildcard rules makes the reader step to the next
        /// token. That token's Value is kept when it is not null, so primitive values are taken
        /// while object and array starts are passed over. Scanning goes on into nested content, so
        /// pattern "na*" on {"name":"a","nested":{"name":"b"}} gives "a" and "b".
        /// </summary>
        private List<string> getAllJsonValues()
        {
            List<string> list = new List<string>();
            WildcardPattern pattern = new WildcardPattern(SearchValue);
            using (StreamReader file = new StreamReader(FileName))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        string value = reader.Value.ToString();
                        if (pattern.IsMatch(value))
                        {
                            // This second Read moves the reader onto the value belonging to the
                            // matched property name.
                            reader.Read();
                            if (reader.Value != null)
                                list.Add(reader.Value.ToString());
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Walks the tree under obj depth-first with an explicit stack instead of recursion. It
        /// yields each JObject found below the root, but not obj itself. Children are pushed in
        /// document order, so the last child is visited first. Being an iterator, it does the walk
        /// lazily as the caller enumerates.
        /// </summary>
        static IEnumerable<JToken> AllTokens(JObject obj, WildcardPattern p = null)
        {
            var toSearch = new Stack<JToken>(obj.Children());
            while (toSearch.Count > 0)
            {
                var inspected = toSearch.Pop();
                if (inspected is JObject)
                {
                    yield return inspected;
                }

                foreach (var child in inspected)
                {
                    toSearch.Push(child);
                }
            }
        }
    }

    [Serializable]
    public class VarBinaryJsonGenerator : BaseJsonFileGenerator<byte[]>
    {
        /// <summary>
        /// Uses the same hex-pair decoding as the Excel binary converter: "0AFF" gives {0x0A,
        /// 0xFF}, and an unparsable or incomplete pair is logged and left out.
        /// </summary>
        protected override byte[] GetValue(string item)
        {
            List<byte> retval = new List<byte>();
            for (int i = 0; i < item.Length; i += 2)
            {
                try
                {
                    retval.Add(byte.Parse(item.Substring(i, 2), System.Globalization.NumberStyles.HexNumber));
                }
                catch
                {
                    Logging.Log.d("Error parsing byte array source");
                }
            }

            return retval.ToArray();
        }
    }

    [Serializable]
    public class VarCharJsonGenerator : BaseJsonFileGenerator<string>
    {
        /// <summary>
        /// Returns the extracted text as it is, without trimming.
        /// </summary>
        protected override string GetValue(string item)
        {
            return item;
        }
    }

    [Serializable]
    public class DateTimeJsonGenerator : BaseJsonFileGenerator<DateTime>
    {
        /// <summary>
        /// Trims and parses with the invariant culture. On failure it logs, stores the message as
        /// an exception in Parsing.DataException and returns DateTime.Now.
        /// </summary>
        protected override DateTime GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {

                return DateTime.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);

            }
            catch
            {
                // {0} is filled with the type name of the trimmed text, which is always String.
                string message = string.Format("{0} value from Json file (e.g. \"{1}\") cannot be converted to datetime data type",
                    stritem.GetType().Name, stritem.ToString());
                Logging.Log.d(message);
                Generators.DataSource.Parsing.DataException = new Exception(message);
            }
            return DateTime.Now;
        }
    }

    [Serializable]
    public class DateTimeOffsetJsonGenerator : BaseJsonFileGenerator<DateTimeOffset>
    {
        protected override DateTimeOffset GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return DateTimeOffset.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                string message = string.Format("{0} value from Json file (e.g. \"{1}\") cannot be converted to datetime data type",
                    stritem.GetType().Name, stritem.ToString());
                Logging.Log.d(message);
                Generators.DataSource.Parsing.DataException = new Exception(message);
            }
            return DateTimeOffset.Now;
        }
    }

    [Serializable]
    public class TimeJsonGenerator : BaseJsonFileGenerator<TimeSpan>
    {
        protected override TimeSpan GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                // TimeSpan.Parse uses the current culture here; "01:30:00" gives 90 minutes, and
                // bad text yields a zero TimeSpan.
                return TimeSpan.Parse(stritem);
            }
            catch
            {
                string message = string.Format("{0} value from Json file (e.g. \"{1}\") cannot be converted to datetime data type",
                    stritem.GetType().Name, stritem.ToString());
                Logging.Log.d(message);
                Generators.DataSource.Parsing.DataException = new Exception(message);
            }
            return new TimeSpan();

        }
    }

    [Serializable]
    public class BigIntJsonGenerator : BaseJsonFileGenerator<long>
    {
        protected override long GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return long.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"long\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }

    [Serializable]
    public class BitJsonGenerator : BaseJsonFileGenerator<bool>
    {
        /// <summary>
        /// Integer text maps to false for 0 and to true otherwise. Other text must be "True" or
        /// "False" in any case. Anything else is logged and gives false.
        /// </summary>
        protected override bool GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                int temp;
                if (int.TryParse(stritem, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out temp))
                    return Convert.ToBoolean(temp, System.Globalization.CultureInfo.InvariantCulture);

                return Convert.ToBoolean(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"bool\" from \"{0}\"", stritem));
            }
            return false;
        }
    }

    [Serializable]
    public class DecimalJsonGenerator : BaseJsonFileGenerator<System.Data.SqlTypes.SqlDecimal>
    {
        /// <summary>
        /// SqlDecimal.Parse is called without a culture; a failure gives a new default SqlDecimal.
        /// </summary>
        protected override System.Data.SqlTypes.SqlDecimal GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return System.Data.SqlTypes.SqlDecimal.Parse(stritem);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"SqlDecimal\" from \"{0}\"", stritem));
            }
            return new System.Data.SqlTypes.SqlDecimal();
        }
    }

    [Serializable]
    public class FloatJsonGenerator : BaseJsonFileGenerator<double>
    {
        protected override double GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return double.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"double\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }

    [Serializable]
    public class IntJsonGenerator : BaseJsonFileGenerator<int>
    {
        /// <summary>
        /// Text that is not numeric, or that lies outside the int range, is caught and becomes 0.
        /// </summary>
        protected override int GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return int.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"int\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }

    [Serializable]
    public class MoneyJsonGenerator : BaseJsonFileGenerator<double>
    {
        protected override double GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return double.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"double(money)\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }

    [Serializable]
    public class RealJsonGenerator : BaseJsonFileGenerator<float>
    {
        protected override float GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return float.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Logging.Log.d(string.Format("Error parsing to \"float\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }

    [Serializable]
    public class SmallIntJsonGenerator : BaseJsonFileGenerator<short>
    {
        protected override short GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return short.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"short\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }

    [Serializable]
    public class SmallMoneyJsonGenerator : BaseJsonFileGenerator<float>
    {
        /// <summary>
        /// Small money is stored as float, so values with many significant digits lose precision;
        /// failures give 0.
        /// </summary>
        protected override float GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return float.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"float\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }
}
