/*
 * Generators whose values come from one column of a delimited text file. The base class holds the
 * file settings, and each setter raises PropertyChanged only on a real change. Each time the
 * inherited Reset calls FillSrcValues, the base class fills the source array. The subclasses only
 * turn one cell's text into a column type. In the parsing subclasses, a cell that fails to parse
 * is logged at Info level and replaced by a fixed fallback value instead of throwing.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using SelsaRen.DataGenerator.Generators.DataSource.File;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Values from one column of a CSV file
    /// </summary>
    [Serializable]
    public abstract class BaseCSVGenerator<T> : BaseDataSourceGenerator<T, string>, ICSVGenerator
    {
        private string m_fileName;
        /// <summary>
        /// Comma unless changed; it is passed to CsvFileParser as the field separator.
        /// </summary>
        private char m_delimeter = ',';
        private int m_columnNumber;
        private bool m_skipFirstRow;

        public string FileName
        {
            get { return m_fileName; }
            set
            {
                if (m_fileName != value)
                {
                    m_fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        public char Delimeter
        {
            get { return m_delimeter; }
            set
            {
                if (m_delimeter != value)
                {
                    m_delimeter = value;
                    RaisePropertyChanged("Delimeter");
                }
            }
        }

        /// <summary>
        /// The column of the file, from 0
        /// </summary>
        public int ColumnNumber
        {
            get { return m_columnNumber; }
            set
            {
                if (m_columnNumber != value)
                {
                    m_columnNumber = value;
                    RaisePropertyChanged("ColumnNumber");
                }
            }
        }

        /// <summary>
        /// The first row holds the column names
        /// </summary>
        public bool SkipFirstRow
        {
            get { return m_skipFirstRow; }
            set
            {
                if (m_skipFirstRow != value)
                {
                    m_skipFirstRow = value;
                    RaisePropertyChanged("SkipFirstRow");
                }
            }
        }

        /// <summary>
        /// Set by each GetCSVData call to the file's first row, even when SkipFirstRow drops that
        /// row from the data, so MaxColumns can count the header's columns; it is null before the
        /// file is read or when the file has no rows.
        /// </summary>
        public string[] FirstRowInCsvFile { get; set; }

        /// <summary>
        /// Columns of the file's first row
        /// </summary>
        public int MaxColumns
        {
            get { return FirstRowInCsvFile == null ? 0 : FirstRowInCsvFile.Length; }
        }

        /// <summary>
        /// The column's values, in the file's order or shuffled
        /// </summary>
        public string[] GetCSVData()
        {
            // The whole file is parsed on every call, so changes to the file show up in the next
            // generation.
            string[][] rows = CsvFileParser.ParseFile(FileName, Delimeter);
            FirstRowInCsvFile = rows.FirstOrDefault();
            // A row too short for ColumnNumber gives an empty string instead of failing: with
            // ColumnNumber 2, the row a,b yields an empty cell. Shuffling uses the generator's
            // seed, or the tick count when RandomizeByTimeStamp is set.
            return ProcessShuffle(rows.Skip(SkipFirstRow ? 1 : 0).Select(r => ColumnNumber < r.Length ? r[ColumnNumber] : string.Empty));
        }

        protected override void FillSrcValues()
        {
            // Called from the inherited Reset, which limits the run to srcValues.Length values
            // unless Loop is set and Unique is not.
            srcValues = GetCSVData();
        }

        public override string ToString()
        {
            return "CSV file";
        }
    }

    [Serializable]
    public class DateTimeOffsetCSVGenerator : BaseCSVGenerator<DateTimeOffset>
    {
        protected override DateTimeOffset GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // The text is trimmed and read with the invariant culture, so the machine's
                // regional settings do not change how a date is read.
                return DateTimeOffset.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"DateTimeOffset\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            // The fallback is the current time, so failing cells usually get different values.
            return DateTimeOffset.Now;
        }
    }

    [Serializable]
    public class DecimalCSVGenerator : BaseCSVGenerator<SqlDecimal>
    {
        protected override SqlDecimal GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                return SqlDecimal.Parse(src);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"decimal\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            // A cell that fails gives 0, and under Unique only the first such 0 is kept, because
            // the inherited FillValues skips repeated values.
            return new SqlDecimal(0);
        }
    }

    [Serializable]
    public class MoneyCSVGenerator : BaseCSVGenerator<double>
    {
        protected override double GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // Read with the invariant culture, so '.' is the decimal separator: 12.50 gives
                // 12.5.
                return double.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"money\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0;
        }
    }

    [Serializable]
    public class SmallMoneyCSVGenerator : BaseCSVGenerator<float>
    {
        protected override float GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                return float.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"smallmoney\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return 0;
        }
    }

    [Serializable]
    public class TimeCSVGenerator : BaseCSVGenerator<TimeSpan>
    {
        protected override TimeSpan GetValue(string item)
        {
            var src = item.Trim();
            try
            {
                // Read with the invariant culture: 01:30:00 gives one hour thirty minutes.
                return TimeSpan.Parse(src, CultureInfo.InvariantCulture);
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"time\" from \"{0}\"", src), Logging.LogLevel.Info);
            }
            return TimeSpan.Zero;
        }
    }

    [Serializable]
    public class GeographyCSVGenerator : BaseCSVGenerator<Microsoft.SqlServer.Types.SqlGeography>
    {
        protected override Microsoft.SqlServer.Types.SqlGeography GetValue(string item)
        {
            try
            {
                // SqlGeography.Parse reads the well-known text form of a shape, such as POINT(10
                // 20).
                return Microsoft.SqlServer.Types.SqlGeography.Parse(item.Trim());
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"SqlGeography\" from \"{0}\"", item), Logging.LogLevel.Info);
            }
            // An unreadable shape gives null.
            return null;
        }
    }

    [Serializable]
    public class GeometryCSVGenerator : BaseCSVGenerator<Microsoft.SqlServer.Types.SqlGeometry>
    {
        protected override Microsoft.SqlServer.Types.SqlGeometry GetValue(string item)
        {
            try
            {
                return Microsoft.SqlServer.Types.SqlGeometry.Parse(item.Trim());
            }
            catch
            {
                Logging.Log.d(string.Format("Error parsing to \"SqlGeometry\" from \"{0}\"", item), Logging.LogLevel.Info);
            }
            return null;
        }
    }

    /// <summary>
    /// Image bytes written as hex in the file
    /// </summary>
    [Serializable]
    public class ImageCSVGenerator : BaseCSVGenerator<byte[]>
    {
        protected override byte[] GetValue(string item)
        {
            // Hex decoding is left to VarBinaryCSVGenerator.FromHex, and the cell is passed to it
            // untrimmed.
            return VarBinaryCSVGenerator.FromHex(item);
        }
    }

    [Serializable]
    public class SqlVariantCSVGenerator : BaseCSVGenerator<object>
    {
        protected override object GetValue(string item)
        {
            // The cell's text is returned unchanged and untrimmed, without any parsing.
            return item;
        }
    }
}
