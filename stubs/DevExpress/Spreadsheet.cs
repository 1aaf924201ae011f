// Stand-in for DevExpress.Spreadsheet (not served here): the Workbook, Worksheet and cell members this program
// calls, handing on to ClosedXML. Rows and columns count from 0, as in DevExpress.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace DevExpress.Spreadsheet
{
    /// <summary>
    /// Each DevExpress call is passed on to a ClosedXML workbook, and the 0-based DevExpress row
    /// and column indexes are turned into ClosedXML's 1-based ones.
    /// </summary>
    public enum DocumentFormat
    {
        Xlsx
    }

    public class DocumentProperties
    {
        private readonly XLWorkbook m_book;

        internal DocumentProperties(XLWorkbook book)
        {
            m_book = book;
        }

        public DateTime Created
        {
            get { return m_book.Properties.Created; }
            set { m_book.Properties.Created = value; }
        }

        public string Author
        {
            get { return m_book.Properties.Author; }
            set { m_book.Properties.Author = value; }
        }

        public string Company
        {
            get { return m_book.Properties.Company; }
            set { m_book.Properties.Company = value; }
        }
    }

    public class Workbook : IDisposable
    {
        internal XLWorkbook Book;

        public Workbook()
        {
            CreateNewDocument();
        }

        public WorksheetCollection Worksheets
        {
            get { return new WorksheetCollection(Book); }
        }

        public DocumentProperties DocumentProperties
        {
            get { return new DocumentProperties(Book); }
        }

        /// <summary>
        /// An empty workbook with one sheet, Sheet1
        /// </summary>
        public void CreateNewDocument()
        {
            Book = new XLWorkbook();
            Book.AddWorksheet("Sheet1");
        }

        /// <summary>
        /// The format argument is ignored here and in SaveDocument; ClosedXML reads and writes only
        /// xlsx files.
        /// </summary>
        public void LoadDocument(string fileName, DocumentFormat format)
        {
            Book = new XLWorkbook(fileName);
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            Book.SaveAs(fileName);
        }

        /// <summary>
        /// One workbook with the sheets of all the others
        /// </summary>
        public static Workbook Merge(params Workbook[] workbooks)
        {
            var result = new Workbook { Book = new XLWorkbook() };
            foreach (IXLWorksheet sheet in workbooks.SelectMany(w => w.Book.Worksheets))
            {
                string name = sheet.Name;
                for (int i = 2; result.Book.Worksheets.Contains(name); i++)
                    name = sheet.Name + i;
                sheet.CopyTo(result.Book, name);
            }
            return result;
        }

        public void Dispose()
        {
            Book.Dispose();
        }
    }

    public class WorksheetCollection
    {
        private readonly XLWorkbook m_book;

        internal WorksheetCollection(XLWorkbook book)
        {
            m_book = book;
        }

        public Worksheet this[int index]
        {
            get { return new Worksheet(m_book.Worksheet(index + 1)); }
        }

        public Worksheet this[string name]
        {
            get { return new Worksheet(m_book.Worksheet(name)); }
        }

        public bool Contains(string name)
        {
            return m_book.Worksheets.Contains(name);
        }

        public Worksheet Add(string name)
        {
            return new Worksheet(m_book.AddWorksheet(name));
        }

        public void Remove(Worksheet sheet)
        {
            m_book.Worksheets.Delete(sheet.Sheet.Name);
        }
    }

    public class Worksheet
    {
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        public string Name
        {
            get { return Sheet.Name; }
        }

        public CellCollection Cells
        {
            get { return new CellCollection(Sheet); }
        }

        /// <summary>
        /// From A1 to the last cell that holds a value; A1 alone on an empty sheet
        /// </summary>
        public CellRange GetUsedRange()
        {
            IXLCell last = Sheet.LastCellUsed();
            return new CellRange(Sheet, 1, 1, last == null ? 1 : last.Address.RowNumber, last == null ? 1 : last.Address.ColumnNumber);
        }
    }

    public class CellCollection
    {
        private readonly IXLWorksheet m_sheet;

        internal CellCollection(IXLWorksheet sheet)
        {
            m_sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get { return new Cell(m_sheet, row + 1, column + 1); }
        }
    }

    /// <summary>
    /// A rectangle of cells (1-based bounds inside)
    /// </summary>
    public class CellRange
    {
        internal readonly IXLWorksheet Sheet;
        internal readonly int Top, Left, Bottom, Right;

        internal CellRange(IXLWorksheet sheet, int top, int left, int bottom, int right)
        {
            Sheet = sheet;
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int RowCount
        {
            get { return Bottom - Top + 1; }
        }

        /// <summary>
        /// The value of the range's first cell
        /// </summary>
        public object Value
        {
            // This returns a plain object: a double, bool, DateTime, TimeSpan or string, and an
            // empty string for a blank cell. DevExpress returns a CellValue instead.
            get
            {
                XLCellValue value = Sheet.Cell(Top, Left).Value;
                switch (value.Type)
                {
                    case XLDataType.Number: return value.GetNumber();
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.DateTime: return value.GetDateTime();
                    case XLDataType.TimeSpan: return value.GetTimeSpan();
                    case XLDataType.Blank: return string.Empty;
                    default: return value.ToString();
                }
            }
            set
            {
                IXLCell cell = Sheet.Cell(Top, Left);
                if (value == null || value is DBNull)
                    cell.Value = Blank.Value;
                else if (value is bool)
                    cell.Value = (bool)value;
                else if (value is DateTime)
                    cell.Value = (DateTime)value;
                else if (value is TimeSpan)
                    cell.Value = (TimeSpan)value;
                else if (value is string)
                    cell.Value = (string)value;
                else if (value is IConvertible && !(value is char))
                    cell.Value = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                else
                    cell.Value = value.ToString();
            }
        }

        /// <summary>
        /// Puts the source range's values here, the source's first cell at this range's first cell
        /// </summary>
        public void CopyFrom(CellRange source)
        {
            // Only the values are copied, not the formats or formulas, unlike the DevExpress
            // CopyFrom, which copies whole cells.
            for (int row = source.Top; row <= source.Bottom; row++)
                for (int column = source.Left; column <= source.Right; column++)
                    Sheet.Cell(Top + row - source.Top, Left + column - source.Left).Value = source.Sheet.Cell(row, column).Value;
        }
    }

    public class Cell : CellRange
    {
        internal Cell(IXLWorksheet sheet, int row, int column)
            : base(sheet, row, column, row, column)
        {
        }
    }
}
