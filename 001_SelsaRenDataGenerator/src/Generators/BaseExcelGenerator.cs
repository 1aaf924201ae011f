/*
 * Reads one column of an .xlsx worksheet into strings and turns each string into a typed value for
 * a generated column. BaseExcelGenerator loads the workbook in GetExcelData. FillSrcValues stores
 * that result in srcValues after it passes through the base class's ProcessShuffle. Each subclass
 * supplies GetValue, which converts one cell's text to its target type. Most converters trim the
 * text, parse with the invariant culture and, on failure, log the text and return a fallback such
 * as 0, false, a new SqlDecimal or the current time, so a bad cell does not stop generation; the
 * date and time converters also store an exception in Generators.DataSource.Parsing.DataException.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using System;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    public abstract class BaseExcelGenerator<T> : BaseDataSourceGenerator<T, string>, IExcelGenerator
    {
        protected string fileName;
        /// <summary>
        /// Column to read, exposed as ColumnIndex and used as the zero-based column argument of
        /// worksheet.Cells.
        /// </summary>
        protected int index;
        protected bool skipFirstRow;
        /// <summary>
        /// Zero-based position in workbook.Worksheets of the sheet that GetExcelData reads.
        /// </summary>
        protected int spreadsheetIndex;

        public int SpreadsheetIndex
        {
            get { return spreadsheetIndex; }
            // The change notification is raised only when the value actually differs, so assigning
            // the current value is silent; the other setters here follow the same rule.
            set
            {
                if (spreadsheetIndex != value)
                {
                    spreadsheetIndex = value;
                    RaisePropertyChanged("SpreadsheetIndex");
                }
            }
        }

        public int ColumnIndex
        {
            get { return index; }
            set
            {
                if (index != value)
                {
                    index = value;
                    RaisePropertyChanged("ColumnIndex");
                }
            }
        }

        public bool SkipFirstRow
        {
            get { return skipFirstRow; }
            set
            {
                if (skipFirstRow != value)
                {
                    skipFirstRow = value;
                    RaisePropertyChanged("SkipFirstRow");
                }

            }
        }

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
        /// Opens FileName as Xlsx on every call and reads the ColumnIndex cell of each row. It
        /// starts at the first row, or at the second when SkipFirstRow is set, and stops once the
        /// row number reaches the used range's RowCount. The strings then go to ProcessShuffle. For
        /// example, with SkipFirstRow set and a used range of 5 rows, rows 1 to 4 give 4 values.
        /// </summary>
        internal string[] GetExcelData()
        {
            List<string> data = new List<string>();
            // The using block disposes the workbook once every value has been copied out as a
            // string.
            using (Workbook workbook = new Workbook())
            {
                workbook.LoadDocument(fileName, DocumentFormat.Xlsx);
                Worksheet worksheet = workbook.Worksheets[spreadsheetIndex];
                int row = 0;
                if (SkipFirstRow == true)
                {
                    row++;
                }
                CellRange usedRange = worksheet.GetUsedRange();
                for (; row < usedRange.RowCount; row++)
                {
                    // The cell value is kept as text here; conversion to T is left to the
                    // subclass's GetValue.
                    string value = worksheet.Cells[row, ColumnIndex].Value.ToString();
                    data.Add(value);
                }
            }
            return ProcessShuffle(data);
        }

        /// <summary>
        /// Overrides the base hook that fills srcValues, so the source values come from the
        /// workbook.
        /// </summary>
        protected override void FillSrcValues()
        {
            srcValues = GetExcelData();
        }
        public override string ToString()
        {
            return "Excel generator";
        }

        /// <summary>
        /// Copies table settings onto the given generator by reflection: Loop only when the column
        /// is not unique in the database, Shuffle in every case. GetProperty finds the properties
        /// by name, so the generator's type must declare public Loop and Shuffle properties.
        /// </summary>
        public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            base.SetValuesFromParent(generator, table, isNullable, isDbUnique);
            if (isDbUnique == false)
            {
                generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);
            }
            generator.GetType().GetProperty("Shuffle").SetValue(generator, table.Shuffle);
        }
    }

    [Serializable]
    public class VarBinaryExcelGenerator : BaseExcelGenerator<byte[]>
    {
        /// <summary>
        /// Reads the text as pairs of hexadecimal digits, one byte per pair, so "0AFF" gives {0x0A,
        /// 0xFF}. A pair that fails to parse is logged and skipped, and so is a trailing single
        /// digit, where Substring runs past the end. The array can therefore come out shorter than
        /// half the text length.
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
    public class VarCharExcelGenerator : BaseExcelGenerator<string>
    {
        /// <summary>
        /// Text columns take the cell text unchanged, without trimming.
        /// </summary>
        protected override string GetValue(string item)
        {
            return item;
        }
    }

    [Serializable]
    public class DateTimeExcelGenerator : BaseExcelGenerator<DateTime>
    {
        /// <summary>
        /// Parses the trimmed text with the invariant culture. On failure it logs, records the
        /// message as an exception in Parsing.DataException and returns DateTime.Now, so a bad cell
        /// becomes the current time.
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
                // The {0} slot receives the runtime type name of the trimmed text, which is always
                // String.
                string message = string.Format("{0} value from Excel file (e.g. \"{1}\") cannot be converted to datetime data type",
                    stritem.GetType().Name, stritem.ToString());
                Logging.Log.d(message);
                Generators.DataSource.Parsing.DataException = new Exception(message);
            }
            return DateTime.Now;
        }
    }

    [Serializable]
    public class DateTimeOffsetExcelGenerator : BaseExcelGenerator<DateTimeOffset>
    {
        /// <summary>
        /// Same flow as the DateTime converter, falling back to DateTimeOffset.Now.
        /// </summary>
        protected override DateTimeOffset GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return DateTimeOffset.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                string message = string.Format("{0} value from Excel file (e.g. \"{1}\") cannot be converted to datetime data type",
                    stritem.GetType().Name, stritem.ToString());
                Logging.Log.d(message);
                Generators.DataSource.Parsing.DataException = new Exception(message);
            }
            return DateTimeOffset.Now;
        }
    }

    [Serializable]
    public class TimeExcelGenerator : BaseExcelGenerator<TimeSpan>
    {
        protected override TimeSpan GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                // TimeSpan.Parse is called without a culture, so the current culture applies; bad
                // text yields a zero TimeSpan.
                return TimeSpan.Parse(stritem);
            }
            catch
            {
                string message = string.Format("{0} value from Excel file (e.g. \"{1}\") cannot be converted to datetime data type",
                    stritem.GetType().Name, stritem.ToString());
                Logging.Log.d(message);
                Generators.DataSource.Parsing.DataException = new Exception(message);
            }
            return new TimeSpan();

        }
    }

    [Serializable]
    public class BigIntExcelGenerator : BaseExcelGenerator<long>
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
    public class BitExcelGenerator : BaseExcelGenerator<bool>
    {
        /// <summary>
        /// Tries an integer first: zero maps to false and any other number to true, so "0" is false
        /// and "5" is true. Otherwise Convert.ToBoolean accepts "True" or "False" in any letter
        /// case. Anything else is logged and gives false.
        /// </summary>
        protected override bool GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                int temp;
                if(int.TryParse(stritem, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out temp))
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
    public class DecimalExcelGenerator : BaseExcelGenerator<System.Data.SqlTypes.SqlDecimal>
    {
        /// <summary>
        /// SqlDecimal.Parse takes no culture argument here; unparsable text yields a new default
        /// SqlDecimal.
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
    public class FloatExcelGenerator : BaseExcelGenerator<double>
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
    public class IntExcelGenerator : BaseExcelGenerator<int>
    {
        /// <summary>
        /// Text outside the int range, such as "3000000000", makes int.Parse throw, and the catch
        /// turns it into a logged 0, the same as non-numeric text.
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
    public class MoneyExcelGenerator : BaseExcelGenerator<double>
    {
        /// <summary>
        /// Money is parsed as double with the invariant culture, so "12.50" gives 12.5; failures
        /// give 0.
        /// </summary>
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
    public class RealExcelGenerator : BaseExcelGenerator<float>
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
    public class SmallIntExcelGenerator : BaseExcelGenerator<short>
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
    public class SmallMoneyExcelGenerator : BaseExcelGenerator<float>
    {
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

    [Serializable]
    public class TinyIntExcelGenerator : BaseExcelGenerator<byte>
    {
        /// <summary>
        /// A byte holds 0 to 255, so "256" or "-1" fails to parse and falls back to 0.
        /// </summary>
        protected override byte GetValue(string item)
        {
            string stritem = item.Trim();
            try
            {
                return byte.Parse(stritem, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"byte\" from \"{0}\"", stritem));
            }
            return 0;
        }
    }
}
