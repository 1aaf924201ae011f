/*
 * Writes rows into an xlsx workbook through the DevExpress spreadsheet API, appending to an
 * existing file or starting a new one. The constructor picks the target sheet, sets m_row to the
 * first row to fill and writes optional document properties and column names; WriteNextRow fills
 * row m_row as text and moves down one. Only FlushBuffer saves to disk, and MergeFiles separately
 * combines finished files into one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using DevExpress.Spreadsheet;

namespace SelsaRen.DataGenerator.OutputGenerators.Excel
{
	public sealed class ExcelDataWriter : BaseFileWriter
	{
		#region Publics

		#region Properties

		public string[] ColumnNames { get; set; }

		public string TableName { get; set; }

		#endregion

		#endregion

		#region Constructors

		public
			ExcelDataWriter(string fileName, string tableName, string[] columnName) : base(fileName)
		{
			ColumnNames = columnName;
			TableName = tableName;

			m_workbook = new Workbook();

			bool fileDoesNotExsits = false;
			int row = 1;

			// An existing file is loaded so new rows go after its content; otherwise a blank
			// document is started and its default sheet is dropped further down.
			if (File.Exists(fileName))
			{
				m_workbook.LoadDocument(fileName, DocumentFormat.Xlsx);
            }
			else
			{
				m_workbook.CreateNewDocument();
				fileDoesNotExsits = true;
			}

			string exportSheet = SHEET_NAME;

            // With separate sheets each table gets its own sheet, named with dots and brackets
            // stripped, e.g. "[dbo].[Users]" becomes "dboUsers".
            if (GlobalOptions.Instance.ExcelOptions.SeparatedSheet)
            {
                exportSheet = tableName.Replace(".", "")
                  .Replace("[", "")
                  .Replace("]", "");
            }

			string defaultSheetName = m_workbook.Worksheets[0].Name;

			if (!m_workbook.Worksheets.Contains(exportSheet))
			{
				m_workbook.Worksheets.Add(exportSheet);
				// A sheet created here starts from its used range's row count minus one instead of
				// plus one.
				row = -1;
			}

			m_sheet = m_workbook.Worksheets[exportSheet];

			if (fileDoesNotExsits)
			{
				m_workbook.Worksheets.Remove(m_workbook.Worksheets[defaultSheetName]);
            }

			CellRange range = (CellRange)m_sheet.GetUsedRange();
			// For an existing sheet this is the used row count plus one, so appended data starts
			// below the old content, leaving one empty row when that content begins at the first
			// row.
			m_row = range.RowCount + row;

			CreateHeader();
			CreateColumns();
		}

		private void
			CreateHeader()
		{
			// Document properties are set only when the header option is on; creation time, author
			// and company then each have their own switch.
			if (GlobalOptions.Instance.ExcelOptions.Header)
			{
				if (GlobalOptions.Instance.ExcelOptions.HeaderDateTime)
				{
					m_workbook.DocumentProperties.Created = DateTime.Now;
				}

				if (GlobalOptions.Instance.ExcelOptions.UseAuthor)
				{
					m_workbook.DocumentProperties.Author = GlobalOptions.Instance.ExcelOptions.Author;
				}

				if (GlobalOptions.Instance.ExcelOptions.UseLegal)
				{
					m_workbook.DocumentProperties.Company = GlobalOptions.Instance.ExcelOptions.Legal;
                }
            }
		}

		private void
			CreateColumns()
		{
			// Column names fill the row at m_row and push the data down by one; with no names
			// nothing is written.
			if (GlobalOptions.Instance.ExcelOptions.ShowColumnHeaders && ColumnNames != null)
			{
				for (int i = 0; i < ColumnNames.Length; i++)
				{
					((CellRange)m_sheet.Cells[m_row, i]).Value = ColumnNames[i];
				}
				m_row++;
			}
		}
		#endregion

		#region Overrides

		public override void
			WriteNextRow(object[] row)
		{
			for (int i = 0; i < row.Length; i++)
			{
				string val = string.Empty;

				if (row[i] == null)
				{
					// Nulls are replaced in the caller's array, so they then take the "NULL"
					// branch below.
					row[i] = DBNull.Value;
				}

				// The type checks run in this order: plain byte arrays become bare hex, DBNull
				// becomes NULL, WrappedBytes become 0x-prefixed hex, XML becomes HTML-encoded
				// markup, and every cell is stored as text.
				if (row[i].GetType() == typeof(byte[]))
				{
					val = HexString.GetByteArrayValue((byte[])row[i]);
				}
				else if (row[i] == DBNull.Value)
				{
					val = "NULL";
				}
				else if (row[i].GetType() == typeof(WrappedBytes))
				{
					var bytesVal = "0x";
					var wrappedBytes = row[i] as WrappedBytes;

					if (wrappedBytes != null)
					{
						foreach (var byteVal in wrappedBytes.Bytes)
						{
							bytesVal += byteVal.ToString("X2");
						}
					}

					val = bytesVal;
				}
				else if (row[i].GetType() == typeof(XmlDocument))
				{
					val = HttpUtility.HtmlEncode(((XmlDocument)row[i]).InnerXml);

				}
				else if (row[i].GetType() == typeof(Single)) // format floats in a consistent manner
				{
					// The "r" round-trip format keeps enough digits for the float to parse back to
					// the same value.
					val = ((Single)row[i]).ToString("r");
                }
				else if (row[i].GetType() == typeof(DateTime))
				{
                    if (DateFormat == null)
                    {
						val = row[i].ToString();
                    }
                    else
                    {
						val = ((DateTime)row[i]).ToString(DateFormat);
					}
				}
				else
				{
					val = row[i].ToString();
				}

				((CellRange)m_sheet.Cells[m_row, i]).Value = val;
			}

			m_row++;
			base.WriteNextRow(row);
		}

		/// <summary>
		/// The sheet's rows so far, a line each with the cells' values between tabs
		/// </summary>
		public string GetText()
		{
			var text = new System.Text.StringBuilder();
			// Reads from row 0 up to m_row, so column names and any earlier sheet content are
			// included; ColumnNames must be set to know how many cells each row has.
			for (int row = 0; row < m_row; row++)
				text.AppendLine(string.Join("\t", Enumerable.Range(0, ColumnNames.Length).Select(i => Convert.ToString(((CellRange)m_sheet.Cells[row, i]).Value))));
			return text.ToString();
		}

		public override void
			FlushBuffer()
		{
			base.FlushBuffer();

			// Nulling the workbook makes a second flush a no-op.
			if (m_workbook != null)
			{
				m_workbook.SaveDocument(FileName, DocumentFormat.Xlsx);
				m_workbook.Dispose();
				m_workbook = null;
			}
		}

		public static void
			MergeFiles([NotNull]string resFile, [NotNull]List<string> files, bool bySpreadsheet)
		{
			// Spreadsheet mode loads every file and lets the library merge them into a new
			// workbook; the sources are disposed after the result is saved.
			if (bySpreadsheet)
			{
				List<Workbook> sources = new List<Workbook>();

				foreach (string file in files)
				{
					Workbook source = new Workbook();
					source.LoadDocument(file, DocumentFormat.Xlsx);
					sources.Add(source);
				}

				using (Workbook dest = Workbook.Merge(sources.ToArray()))
				{
					dest.SaveDocument(resFile, DocumentFormat.Xlsx);

					foreach (Workbook source in sources)
						source.Dispose();
                }
			}
			else // copy the first sheet of each xlsx, one below another, into a single sheet of the new xlsx file
			{
				Workbook destWb = new Workbook();
				destWb.CreateNewDocument();
				string defaultSheetName = destWb.Worksheets[0].Name;
				destWb.Worksheets.Add(SHEET_NAME);
				destWb.Worksheets.Remove(destWb.Worksheets[defaultSheetName]);
				Worksheet destWorksheet = destWb.Worksheets[0];
                int j = 0;

                foreach (string file in files)
                {
                    Workbook sourceWb = new Workbook();
                    sourceWb.LoadDocument(file, DocumentFormat.Xlsx);

                    CellRange usedRangeFirstWorksheet = sourceWb.Worksheets[0].GetUsedRange();
					destWorksheet.Cells[j, 0].CopyFrom(usedRangeFirstWorksheet);
					// Leaves one empty row between blocks: files with 3 and 5 used rows start at
					// rows 0 and 4, and a third would start at row 10.
					j += usedRangeFirstWorksheet.RowCount + 1;

					sourceWb.Dispose();
				}

				destWb.SaveDocument(resFile, DocumentFormat.Xlsx);
				destWb.Dispose();
			}
		}
        #endregion

        #region Privates

        // DevExpress class instance
        private Workbook m_workbook;

		// DevExpress class instance
		private Worksheet m_sheet;

		// Sheet name
		private const string SHEET_NAME = "Export Data";

		private int m_row;
		#endregion
	}
}
