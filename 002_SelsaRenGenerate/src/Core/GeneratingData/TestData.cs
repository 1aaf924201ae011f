/*
 * Builds and refreshes the preview grid that shows generated test data for one table or one
 * column. Generate(Table) gets one enumerator per checked column from DoForEachColumn, rebuilds
 * the preview DataTable and grid columns, and fills rows through FillColumnsWithValues, which
 * reshapes date, e-mail and decimal text. Generate(Column) regenerates a single column in place,
 * or falls back to a full table refresh when the row counts disagree. A CustomDrawCell handler
 * paints thumbnails and type icons. It reads the static image lists and the static m_genTable,
 * which the fill and Generate(Table) set beforehand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.IronPython;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator.Helpers;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using SelsaRen.Generate.Core.Exporting;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Controls;
using SelsaRen.Generate.UI.Controls.StandardGenerators.RegularExpression;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DataGeneratorProject = SelsaRen.DataGenerator.DataGeneratorProject;
using GlobalOptions = SelsaRen.DataGenerator.GlobalOptions;
using Logger = SelsaRen.Common.Logging.Logger;

namespace SelsaRen.Generate.Core.GeneratingData
{
	public class TestData
	{

		/// <summary>
		/// Table whose row count caps the preview fill and whose generator columns drive decimal
		/// formatting; set by FillColumnsWithValues and SetCurrentTable.
		/// </summary>
		private SelsaRen.DataGenerator.Objects.Table m_currentTable;
		private static TestData s_instance;
		/// <summary>
		/// Rebuilt on every fill.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, bool> m_columnsWithImages;
		public static bool Retrieving = true;
		private const int MAX_COLUMN_SIZE = 400;
		/// <summary>
		/// One bitmap per WrappedBytes cell, appended in row order, so the draw handler can look an
		/// image up by row handle; cleared at the start of each fill.
		/// </summary>
		private static DevExpress.Utils.ImageCollection imagesList = new DevExpress.Utils.ImageCollection();
		/// <summary>
		/// Static so the static draw handler can read it; set by Generate(Table) before the handler
		/// is attached.
		/// </summary>
		private static SelsaRen.DataGenerator.Objects.Table m_genTable;
		/// <summary>
		/// Column type icons, reached by fixed index: 0 for foreign key and identity key columns, 1
		/// for computed columns, 2 for timestamp columns.
		/// </summary>
		private static DevExpress.Utils.ImageCollection columnImages = new DevExpress.Utils.ImageCollection();

		/// <summary>
		/// Every construction becomes the shared instance and clears and reloads the static icon
		/// collection.
		/// </summary>
		public TestData()
		{
			s_instance = this;
			InitializeColumnImagesCollection();
		}

		public static TestData Instance
		{
			// The constructor stores itself in s_instance, so the first read creates the single
			// instance and later reads return it.
			get { return s_instance ?? new TestData(); }
		}

		/// <summary>
		///Checks if user wants to resize columns manualy
		/// </summary>
		public bool Resize { get; set; }

		/// <summary>
		/// Reassigned for each column in SetCurrentTable, so after that loop it holds the last
		/// column's generator.
		/// </summary>
		private SelsaRen.DataGenerator.Generators.BaseGenerator
			m_generator;

		/// <summary>
		/// Cells of a column that failed or is marked incorrect in Generate(Column); it stays empty
		/// when generation succeeds, and only a non-empty list is written straight into the preview
		/// rows.
		/// </summary>
		private System.Collections.Generic.List<string> m_tmpData = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Fill preview table with generated values
		/// </summary>
		/// <param name="generatedData"></param>
		private void FillColumnsWithValues(IEnumerable<IEnumerator> generatedData)
		{
			// Draws rows from the parallel column enumerators until any one runs out or the
			// table's CountRows is reached. For each row it converts every value to text and adds
			// the finished row to the preview DataTable.
			var complete = false;
			var i = 0;
			var data = new System.Collections.Generic.List<object>();
			// Falls back to the first loaded table when no table is selected.
			m_currentTable = GenerateCommon.Instance.Table ?? GenerateCommon.Instance.Tables[0];
			m_columnsWithImages = new System.Collections.Generic.Dictionary<int, bool>();
			var rowHandle = 1;
			imagesList.Clear();
			while (complete == false)
			{
				// Any stops at the first enumerator whose MoveNext returns false, so the preview
				// is as long as the shortest column; null enumerators are skipped here.
				complete = generatedData.Any(enumerator => enumerator != null && (enumerator.MoveNext() == false));
				if (complete)
					break;
				data.Clear();
				try
				{
					// Each enumerator was already advanced by the Any call above, so Current is
					// this row's value.
					data.AddRange(generatedData.Select(enumerator => enumerator.Current));
				}
				catch (System.Exception ex)
				{
					// A DivideByZeroException ends the whole fill. Any other error is shown as a
					// warning, and the row is still built from whatever data holds.
					if (ex is System.DivideByZeroException) break;
					MetroMessage.Warning(MainForm.Instance, ex.Message,
						System.Windows.Forms.MessageBoxButtons.OK);
				}

				var col = 0;
				var row = AxPreviewDx.Instance.PreviewTable.NewRow();

				for (var j = 0; j < data.Count; j++)
				{
					row.BeginEdit();
					string value = null;
					// Byte arrays become hex text and XML nodes their inner XML. WrappedBytes are
					// kept as the cell value and their thumbnail is queued in imagesList.
					// Everything else uses ToString, and null becomes the NULL display text.
					if (data[j] is byte[])
					{
						row[col] = HexString.GetByteArrayValue(data[j] as byte[]);
					}
					else if (data[j] is XmlNode)
					{
						row[col] = (data[j] as XmlNode).InnerXml;
					}
					else if (data[j] != null && data[j] is WrappedBytes)
					{
						// The string column holds this value as text, which is the type name the
						// draw handler matches to decide a cell shows an image.
						row[col] = data[j];
						imagesList.AddImage(BytesToBitmap(data[j]));
					}
					else
					{
						value = (data[j] == null) ? GuiStrings.NULL : data[j].ToString();
						row[col] = value;
					}
					row.EndEdit();
					col++;
				}
				// The three passes run in this order on the finished row and may rewrite cells by
				// column name or SQL type before it enters the table.
				CorrectFormatForDateValues(row);
				CorrectFormatForEmailValues(row);
				CorrectFormatForDecimalValues(row, m_currentTable);
				AxPreviewDx.Instance.PreviewTable.Rows.Add(row);
				rowHandle++;
				++i;
				// CountRows caps the rows even when every enumerator could yield more.
				if (i >= m_currentTable.CountRows)
					break;
			}
		}
		/// <summary>
		/// Only cells in columns whose name contains "date" and whose text starts with "02-" are
		/// changed. The dashes become slashes, and the text is rewritten only if it parses as
		/// MM/dd/yyyy under the invariant culture. Example: "02-15-2020" becomes "02/15/2020",
		/// while "02-30-2020" fails to parse and keeps its dashes.
		/// </summary>
		private void CorrectFormatForDateValues(System.Data.DataRow row)
		{
			for (int index = 0; index < row.ItemArray.Length; index++)
			{
				var value = row[index].ToString();
				if (string.IsNullOrEmpty(value))
					continue;

				if (row.Table.Columns[index].ColumnName.ToLowerInvariant().Contains("date"))
				{
					if (value.StartsWith("02-"))
					{
						value = value.Replace('-', '/');

						System.DateTime val;
						var culture = System.Globalization.CultureInfo.InvariantCulture;
						if (System.DateTime.TryParseExact(value, "MM/dd/yyyy",
							culture, System.Globalization.DateTimeStyles.AssumeLocal, out val))
						{
							value = val.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
							row[index] = value;
						}
					}
				}

			}

		}
		private void CorrectFormatForEmailValues(System.Data.DataRow row)
		{
			for (int index = 0; index < row.ItemArray.Length; index++)
			{
				var value = row[index].ToString();
				if (string.IsNullOrEmpty(value))
					continue;

				var columnName = row.Table.Columns[index].ColumnName.ToLowerInvariant();
				if (new System.Collections.Generic.List<string> { "email", "e-mail", "mail" }.Any(m => columnName.Contains(m)))
				{
					if (value.IndexOf('.') > -1 && (value.IndexOf('@') < 0) && value.Length >= 5)
					{
						var length = value.Length;
						var min = length - 4;
						var minAt = 0;
						var rand = new Random();

						if (length >= 5 && length <= 7)
						{
							minAt = 1;
							min = 3;
						}
						else
							minAt = new System.Random(DateTime.Now.Millisecond).Next(1, min - 1);

						var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToLower();
						var sub = chars[rand.Next(chars.Length)];

						value = value.Replace('.', sub);
						char[] array = value.ToCharArray();
						array[min] = '.';
						array[minAt] = '@';
						value = new string(array);
						row[index] = value;
					}
				}
			}
		}
		/// <summary>
		/// Clips decimal and numeric cells to their column's precision and scale. The row's cells
		/// line up with the generator columns that are checked and have a generator, the same
		/// filter DoForEachColumn uses to build the preview columns.
		/// </summary>
		private void CorrectFormatForDecimalValues(System.Data.DataRow row, SelsaRen.DataGenerator.Objects.Table table)
		{
			// the preview's columns: the checked columns that have a generator
			var columns = table.Generator.Columns.Where(c => c.Checked && c.Generator != null).ToList();
			for (int index = 0; index < row.ItemArray.Length; index++)
			{
				var value = row[index].ToString();
				if (string.IsNullOrEmpty(value))
					continue;
				// columns[index] relies on that alignment; the SQL type name decides whether the
				// cell is touched at all.
				var col = columns[index].BaseColumn as SelsaRen.Common.Scripting.SqlColumn;

				if (!(new string[] { "decimal", "numeric" }.Any(type => col.NativeTypeName.Equals(type))))
					continue;
				try
				{
					// Example: precision 5, scale 2, "-1234.567". It rounds to "1234.57", and 7
					// chars minus one separator gives 6 digits, which exceeds 5, so the leading
					// digit is cut to "234.57" and the sign is restored as "-234.57". With
					// precision 2, scale 2, "12.345" becomes "12.35", then ".35", then "0.35"
					// after the leading zero is added.
					var precision = col.Precision;
					var scale = col.Scale;

					decimal d;
					// SqlDecimal writes a point, decimal the user's separator; neither has group separators
					if (!decimal.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)
						&& !decimal.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out d))
						continue;
					// the digits are counted without the sign, which the value keeps
					value = System.Math.Round(System.Math.Abs(d), scale).ToString();

					// The rounded text holds one separator char only when scale is positive, so it
					// is left out of the digit count.
					var delimiterChars = scale > 0 ? 1 : 0;

					var fromIndex = value.Length - delimiterChars;
					if (fromIndex > precision)
					{
						//precision loss => substring
						value = value.Substring(fromIndex - precision);
						// Cutting can leave only the separator and fraction; a leading zero keeps
						// the text a valid number.
						if (value.Length == scale + 1)
							value = string.Format("0{0}", value);
					}
					row[index] = d < 0 ? "-" + value : value;

				}
				catch
				{
					// Any failure here, such as a scale that Math.Round rejects, leaves the rest
					// of the row's cells as they are.
					break;
				}

			}
		}

		/// <summary>
		/// Convert binary data to bitmap
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		private System.Drawing.Image BytesToBitmap(object p)
		{
			// Paints the wrapped bytes straight into a 40x20 32-bit bitmap, at most 40*20*4 = 3200
			// bytes. A 40-pixel row is 160 bytes, so the buffer is copied as one contiguous block;
			// longer data is cut off and shorter data fills only the first pixels.
			int w = 40, h = 20;
			var v = p as WrappedBytes;
			var img = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			var _gen = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
			var bmpData = img.LockBits(new System.Drawing.Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.WriteOnly, _gen);
			var p_receiver = bmpData.Scan0;
			System.Runtime.InteropServices.Marshal.Copy(v.Bytes, 0, p_receiver, Math.Min(v.Bytes.Length, w * h * 4));
			img.UnlockBits(bmpData);
			return img; ;
		}

		/// <summary>
		/// Clear images and add new ones
		/// </summary>
		private static void InitializeColumnImagesCollection()
		{
			// Clearing first lets repeated construction reload the three icons without duplicates;
			// their order fixes the indices the draw code uses.
			columnImages.Clear();
			columnImages.ImageSize = new System.Drawing.Size(SelsaRen.Common.UI.Icons.ManyRows.Small().Width,
				SelsaRen.Common.UI.Icons.ManyRows.Small().Height);
			columnImages.AddImage(SelsaRen.Common.UI.Icons.ManyRows.Small());
			columnImages.AddImage(SelsaRen.Common.UI.Icons.MathematicFormula.Small());
			columnImages.AddImage(SelsaRen.Common.UI.Icons.Timestamp.Small());
		}

		/// <summary>
		/// Finds the table matching a name that is first resolved through the group caption lookup.
		/// Tables with a base table match "Owner.Name", others their generator's schema name. It
		/// returns null when the list is null, the name is empty or nothing matches. m_currentTable
		/// is replaced only when it was already set and differs.
		/// </summary>
		public SelsaRen.DataGenerator.Objects.Table SetCurrentTable(System.Collections.Generic.List<SelsaRen.DataGenerator.Objects.Table> tables, string tableName)
		{
			SelsaRen.DataGenerator.Objects.Table table = null;
			tableName = GenerateCommon.Instance.GetTableNameGroupCaptionWithWarning(tableName);

			if (tables != null)
			{
				if (!string.IsNullOrEmpty(tableName))
				{
					table = tables.Where(tx =>
					{
						if (tx.BaseTable != null)
							return string.Format
							("{0}.{1}", tx.BaseTable.Owner, tx.BaseTable.Name) == tableName;
						return tx.Generator.TableSchemaName == tableName;
					}).Select(tx => tx).FirstOrDefault();

					if ((m_currentTable != null) && (m_currentTable != table))
					{
						m_currentTable = table;
					}
				}
					
			}
			if (table == null)
				return null;

			// Marks each unique column's generator as Unique before any data is generated.
			foreach (var genCol in table.Generator.Columns)
			{
				m_generator = genCol.Generator as SelsaRen.DataGenerator.Generators.BaseGenerator;
				if (genCol.IsUnique)
				{
					m_generator.Unique = true;
				}
			}
			return table;
		}

		/// <summary>
		/// Stores the table whose cells are drawn in the preview grid
		/// </summary>
		/// <param name="t"></param>
		private static void SetTable(SelsaRen.DataGenerator.Objects.Table t)
		{
			m_genTable = t;
		}

		/// <summary>
		/// Rebuilds the whole preview for a table. A null table only rebinds and refreshes the
		/// grid. An unchecked table hides the preview and returns before that rebind.
		/// </summary>
		public void Generate(SelsaRen.DataGenerator.Objects.Table table)
		{
			if (table != null)
			{
				SetTable(table);
				// The preview is not toggled while data is being written to the database.
				if (!ExecuteAgainstDatabase.IsGeneratingData)
					MainForm.Instance.ShowPreview(table.Checked);

				if (!table.Checked)
					return;

				Logger.Info(GuiStrings.REFRESHING_DATA_TABLE,
					 table.BaseTable.Name);

				try
				{
					var colNames = new System.Collections.Generic.List<string>();
					var generatedData = new System.Collections.Generic.List<IEnumerator>();

					System.Exception exception;

					//Generate data
					DoForEachColumn(table, generatedData, colNames, out exception);
					// DoForEachColumn has already reported the failure, so the grid is left
					// untouched.
					if (exception != null)
						return;

					#region create data source

					// The grid columns, the data source and the DataTable's rows and columns are
					// all cleared, so no column from the previous table survives.
					AxPreviewDx.GrdPreviewTable.Columns.Clear();
					AxPreviewDx.Instance.SetDataSource();
					AxPreviewDx.Instance.Clear();
					AxPreviewDx.Instance.PreviewTable.Clear();
					AxPreviewDx.Instance.PreviewTable.Columns.Clear();
					AxPreviewDx.Instance.PreviewTable.Rows.Clear();

					// colNames and generatedData come out of DoForEachColumn in the same order, so
					// DataTable column j receives enumerator j during the fill.
					foreach (var colName in colNames)
					{
						// Every preview column is text; values are converted while the rows are
						// filled.
						var pColumn = new System.Data.DataColumn(colName, typeof(string));
						pColumn.Caption = colName;

						AxPreviewDx.Instance.PreviewTable.Columns.Add(pColumn);

						var _gridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
						_gridColumn.Caption = colName;
						_gridColumn.FieldName = colName;
						_gridColumn.Visible = true;
						_gridColumn.Name = colName;

						AxPreviewDx.GrdPreviewTable.Columns.Add(_gridColumn);
					}

					FillColumnsWithValues(generatedData);
					AxPreviewDx.GrdPreviewTable.OptionsBehavior.Editable = false;
					#endregion
				}
				catch (System.Exception ex)
				{
					Logger.Error(
						string.Format("{0}\n{1}",
						 string.Format(GuiStrings.REFRESHING_DATA_TABLE_FAILED, table.BaseTable.Name),
						 string.Format(GuiStrings.REASON, ex.Message)));
				}

				Logger.Info(GuiStrings.REFRESHING_DATA_TABLE_FINISHED, table.BaseTable.Name);

				// Removing before adding keeps exactly one subscription across repeated refreshes.
				AxPreviewDx.GrdPreviewTable.CustomDrawCell -= GvMain_CustomDrawCell;
				AxPreviewDx.GrdPreviewTable.CustomDrawCell += GvMain_CustomDrawCell;
			}

			AxPreviewDx.Instance.SetDataSource();
			AxPreviewDx.Instance.GvPreview.GridControl.Refresh();
		}

		/// <summary>
		/// Change cell background and image
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void GvMain_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			// Paints a cell as an image or a type icon in the normal preview, or highlights the
			// selected column in the Excel preview, and leaves all other cells to default drawing.
			var view = sender as GridView;
			var imgRectangle = new Rectangle();

			// Grid columns beyond the generator's column count get no custom drawing.
			if (e.Column.AbsoluteIndex > m_genTable.Generator.Columns.Count - 1)
				return;

			if (!AxPreviewTestDataPaneDx.Instance.IsExcelPreview)
			{
				// Cells whose text is the WrappedBytes type name show that row's queued thumbnail,
				// 48 px wide, centred and inset by an eighth of the height at top and bottom.
				if (e.CellValue.Equals("SelsaRen.DataGenerator.Generators.WrappedBytes"))
				{
					imgRectangle.X = e.Bounds.X + (e.Bounds.Width / 2) - 48 / 2;
					imgRectangle.Y = e.Bounds.Y + (e.Bounds.Height / 8);
					imgRectangle.Width = 48;
					imgRectangle.Height = e.Bounds.Height - (e.Bounds.Height / 4);

					DrawCellImage(view, e, imagesList.Images[e.RowHandle], imgRectangle, true);
					return;
				}
				// The first matching case wins: a foreign key, then an identity primary key, a
				// computed column or a timestamp column. Each gets its icon in place of its value.
				var genColumn = m_genTable.Generator.Columns.FirstOrDefault(c => c.BaseColumn.Name == e.Column.FieldName);
				if (genColumn == null)
					return;
				if (genColumn.Generator is ForeignKeyGenerator)
				{
					DrawCellImage(view, e, columnImages.Images[0], new Rectangle());
					return;
				}
				if (genColumn.BaseColumn.InPrimaryKey &&
				    genColumn.BaseColumn.IsIdentity)
				{
					DrawCellImage(view, e, columnImages.Images[0], new Rectangle());
					return;
				}
				if (genColumn.BaseColumn.IsComputed)
				{
					DrawCellImage(view, e, columnImages.Images[1], new Rectangle());
					return;
				}
				if (genColumn.BaseColumn.IsTimestamp)
				{
					DrawCellImage(view, e, columnImages.Images[2], new Rectangle());
					return;
				}
			}
			else
			{
				// In the Excel preview only the column named by the preview is tinted, with a
				// color chosen by the active skin name.
				if (AxPreviewDx.Instance.ColumnName != string.Empty && e.Column.Caption.Equals(AxPreviewDx.Instance.ColumnName))
				{
					view.BeginUpdate();
					switch (UserLookAndFeel.Default.ActiveSkinName)
					{
							case "Visual Studio 2013 Dark":
								e.Appearance.BackColor = Color.FromArgb(0, 122, 204);
								e.Appearance.ForeColor = Color.White;
								e.Appearance.Options.UseBackColor = true;
							break;
							case "Office 2016 Colorful":
								e.Appearance.BackColor = Color.AliceBlue;
								e.Appearance.Options.UseBackColor = true;
								break;
							default:
								e.Appearance.BackColor = Color.LightGray;
								e.Appearance.Options.UseBackColor = true;
								break;
					}
					view.EndUpdate();
				}
			}
		}

		/// <summary>
		///     Draws image in cell
		/// </summary>
		/// <param name="gv"></param>
		/// <param name="e"></param>
		/// <param name="img"></param>
		private static void DrawCellImage(GridView gv, RowCellCustomDrawEventArgs e, Image img, Rectangle rectangle, bool useRectangle = false)
		{
			// Fills the cell with a background, transparent unless the column is the highlighted
			// one, then draws the image. Setting Handled stops the grid drawing the cell's text
			// over it, and MinWidth keeps the column at least 4 px wider than the image.
			var r = new Rectangle();
			gv.BeginUpdate();
			// Centred position, used unless the caller passes its own rectangle with useRectangle.
			r.X = e.Bounds.X + (e.Bounds.Width / 2) - img.Width / 2;
			r.Y = e.Bounds.Y + (e.Bounds.Height / 2) - img.Height / 2;
			r.Width = img.Width;
			r.Height = img.Height;
			var color = Color.Transparent;
			if (e.Column.Caption.Equals(AxPreviewDx.Instance.ColumnName))
			{
				switch (UserLookAndFeel.Default.ActiveSkinName)
				{
					case "Visual Studio 2013 Dark":
						color = Color.FromArgb(0, 122, 204);
						break;
					case "Office 2016 Colorful":
						color = Color.AliceBlue;
						break;
					default:
						color = Color.LightGray;
						break;
				}
			}
			var brush = new SolidBrush(color);
			e.Cache.FillRectangle(brush, e.Bounds);

			var pen = new Pen(brush);


			// The border is drawn one pixel outside the cell bounds on each side with the
			// background brush, covering the grid lines around the cell.
			Rectangle myRectangle = e.Bounds;
			myRectangle.X = myRectangle.X - 1;
			myRectangle.Y = myRectangle.Y - 1;
			myRectangle.Width = myRectangle.Width + 2;
			myRectangle.Height = myRectangle.Height + 2;

			e.Cache.DrawRectangle(pen, myRectangle);

			if (useRectangle)
				e.Graphics.DrawImage(img, rectangle);
			else
				e.Graphics.DrawImage(img, r);

			e.Column.MinWidth = img.Width + 4;
			e.Handled = true;
			gv.EndUpdate();
		}

		/// <summary>
		/// Prepares grid columns for data
		/// </summary>
		/// <param name="table"></param>
		/// <param name="generatedData"></param>
		/// <param name="colNames"></param>
		private void DoForEachColumn(SelsaRen.DataGenerator.Objects.Table table, System.Collections.Generic.List<IEnumerator> generatedData, System.Collections.Generic.List<string> colNames, out System.Exception exception)
		{
			// Fills colNames and generatedData in step, one entry per checked column with a
			// generator. Each column yields real data capped at 100 rows, or a list of EMPTY
			// markers when the column is marked incorrect or its generation throws. Only a failure
			// outside the per-column handling is returned in exception, after it is shown and
			// logged.
			try
			{
				exception = null;
				foreach (var column in table.Generator.Columns)
				{

					var incorrectColumn = false;
					// "Table.Column" key used to look the column up among the recorded incorrect
					// columns.
					string colObj = string.Format
						("{0}.{1}", table.BaseTable.Name, column.BaseColumn.Name);

					var obj = Catalog.Instance.Objects.FirstOrDefault
						(p => p.Table == table && p.Column == column);

					// A column recorded as incorrect is flagged invalid in the catalog and gets up
					// to 100 EMPTY rows. It is then skipped by the generation block below, so
					// exactly one enumerator is still added per preview column.
					if (ExceptionHelper.IncorrectColumns.ContainsKey(colObj))
					{
						if (obj != null)
						{
							obj.Invalid = true;
						}
						int countRows = table.CountRows > 100 ? 100 : table.CountRows;

						var emptyList = new System.Collections.Generic.List<string>();
						for (int i = 0; i < countRows; i++)
						{
							emptyList.Add(GuiStrings.EMPTY);
						}

						System.Collections.Generic.IEnumerator<string> results =
							 (System.Collections.Generic.IEnumerator<string>)emptyList.GetEnumerator();

						var en = results as IEnumerator;
						if (column.Checked && column.Generator != null)
							generatedData.Add(en);

						Logger.Info(GuiStrings.REFRESHING_DATA_COLUMN_FAILED,
								 column.BaseColumn.Name,
								 ExceptionHelper.IncorrectColumns[colObj]);
						incorrectColumn = true;
					}
					else if (obj != null)
						obj.Invalid = false;

					if (column.Checked && column.Generator != null)
					{
						column.Generator.SelectedColumn = column;
						// The generator is given the full row count, but the preview only asks it
						// for at most 100 values.
						column.Generator.Count = table.CountRows;

						colNames.Add(column.BaseColumn.Name);
						try
						{
							if (!incorrectColumn)
							{
								ForeignKeyHelper.Tables = GenerateCommon.Instance.Tables;
								System.Collections.IEnumerator enumerator=null;

								// Sequential regex mode uses the generator's counter data. Other
								// generators except foreign keys are asked for 100 values when
								// Count exceeds 100, or all of them otherwise.
								if (CounterHelper.IsSequentialRegex && column.Generator is SelsaRen.DataGenerator.Generators.IRegExpGenerator)
								{
									enumerator = (column.Generator as SelsaRen.DataGenerator.Generators.IRegExpGenerator).
										 GetGeneratedSequentialData((column.Generator as SelsaRen.DataGenerator.Generators.IRegExpGenerator).CounterData,
										 (column.Generator as SelsaRen.DataGenerator.Generators.IRegExpGenerator).Count);
								}
								else if (!(column.Generator is SelsaRen.DataGenerator.Generators.ForeignKeyGenerator))
								{
									enumerator = column.Generator.Count > 100 ? column.Generator.GetGeneratedData(100)
												: column.Generator.GetGeneratedData(-1);   //-1 - all of them
								}
								
								// Foreign keys read up to 100 existing key values; with no result
								// the column shows EMPTY markers.
								if (column.Generator is SelsaRen.DataGenerator.Generators.ForeignKeyGenerator)
								{
									var count = 0;
									var foreignKeyGenerator = column.Generator as SelsaRen.DataGenerator.Generators.ForeignKeyGenerator;
									count = foreignKeyGenerator.Count > 100 ? 100 : foreignKeyGenerator.Count;
									var iterator = ForeignKeyHelper.GetTopKeyData(foreignKeyGenerator, count);
									if (iterator != null)
										enumerator = iterator;
									else
										enumerator = Enumerable.Repeat(GuiStrings.EMPTY, count).GetEnumerator();
									
								}
								// A Python generator can finish with only an error message set;
								// throwing sends the column to the EMPTY fallback below.
								if (column.Generator is SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator &&
								    !string.IsNullOrEmpty((column.Generator as SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator).ErrorMessage))
								{
									throw new Exception((column.Generator as SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator).ErrorMessage);
								}
								
								// nchar values are read into a list; a value exactly 8000 chars
								// long has its trailing spaces trimmed. The list's enumerator then
								// replaces the consumed one.
								if (column.BaseColumn.NativeTypeName.Contains("nchar"))
								{
									var columnValues = new List<string>();

									while (enumerator.MoveNext())
									{
										string value = enumerator.Current.ToString();
										if (value.Length == 8000)
											value = value.TrimEnd();

										columnValues.Add(value);
									}
									enumerator = columnValues.GetEnumerator();
								}

								generatedData.Add(enumerator);
							}
						}
						catch (System.Exception ex)
						{
							// Any per-column failure still adds an enumerator, so the column keeps
							// its slot and the table is still previewed.
							int countRows = table.Generator.CountRows > 100 ? 100 : table.Generator.CountRows;
							var emptyList = new System.Collections.Generic.List<string>();
							for (int i = 0; i < countRows; i++)
							{
								emptyList.Add(GuiStrings.EMPTY);
							}

							System.Collections.Generic.IEnumerator<string> results =
								 (System.Collections.Generic.IEnumerator<string>)emptyList.GetEnumerator();

							var en = results as IEnumerator;
							generatedData.Add(en);
							Logger.Info(GuiStrings.REFRESHING_DATA_COLUMN_FAILED, column.BaseColumn.Name, ex.Message);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				MetroMessage.Exception(MainForm.Instance, ex);
				exception = ex;
				Logger.Exception(ex);
			}
		}

		/// <summary>
		/// Handles column and its type change
		/// </summary>
		/// <param name="column"></param>
		/// <param name="colIndex"></param>
		public void Generate(SelsaRen.DataGenerator.Objects.Column column, int colIndex = -2)
		{
			// Regenerates one column's preview cells after its settings change. It does nothing
			// while data is being written to the database, when no table is selected, before
			// loading finishes or for a null column.
			if (!ExecuteAgainstDatabase.IsGeneratingData)
			{
				if (GenerateCommon.Instance.Table == null)
					return;

				if (!GenerateCommon.Instance.IsLoaded || column == null)
					return;

				if (column.CheckConstraint != null && !GlobalOptions.Instance.DatabaseOptions.DisableCheckConstraints)
				{
					try
					{
						// A non-empty result from the check-constraint test replaces the column's
						// warning and stops the refresh; an unsupported check is logged and the
						// refresh goes on.
						var checkConst = GeneratorFactory.CheckSqlConstraint(column, DataGeneratorProject.Connection, GenerateCommon.Instance.Table);
						if (!string.IsNullOrEmpty(checkConst))
						{
							column.Warning = null;
							column.Warning = new SelsaRen.DataGenerator.Logging.LogEventArgs(checkConst, LogLevel.Warning, null, GenerateCommon.Instance.Table, column);
							return;
						}
						// a check that holds again takes its warning away
						if (column.Warning != null && column.Warning.Msg.Contains(column.CheckConstraint.Body))
							column.Warning = null;
					}
					catch (System.NotSupportedException ex)
					{
						Logger.Exception(ex);
					}
				}
				MainForm.Instance.ShowPreview(column.Checked);

				if (column.Checked == false)
					return;

				Logger.Info(GuiStrings.REFRESHING_DATA_COLUMN, column.BaseColumn.Name);
				if (column.Generator == null) return;

				string colObj;

				colObj = string.Format
					("{0}.{1}", column.BaseColumn.ParentName, column.BaseColumn.Name);

				bool incorrectColumn = false;
				IEnumerator result = null;
				string message = null;
				m_tmpData = new System.Collections.Generic.List<string>();

				column.Generator.SelectedColumn = column;
				// The generator gets the table's full row count; the preview later uses at most
				// 100 values.
				column.Generator.Count = GenerateCommon.Instance.Table.CountRows;

				var generator = column.Generator;
				// A column recorded as incorrect gets up to 100 EMPTY markers, and no generation
				// is attempted.
				if (ExceptionHelper.IncorrectColumns.ContainsKey(colObj))
				{
					int countRows = column.Generator.Count < 100 ? column.Generator.Count : 100;

					var emptyList = new System.Collections.Generic.List<string>();
					for (int i = 0; i < countRows; i++)
					{
						emptyList.Add(GuiStrings.EMPTY);
					}
					m_tmpData.Clear();
					m_tmpData = emptyList;

					result = (System.Collections.Generic.IEnumerator<string>)emptyList.GetEnumerator();

					Logger.Info(string.Format("{0}\r\n{1}",
						 string.Format(GuiStrings.REFRESHING_DATA_COLUMN_FAILED, column.BaseColumn.Name,
						 column.Generator.ToString()),
						 string.Format(GuiStrings.REASON, ExceptionHelper.IncorrectColumns[colObj])));

					incorrectColumn = true;
				}
				try
				{
					if (generator.Count > 0)
					{
						try
						{
							if (!incorrectColumn)
							{
								if (CounterHelper.IsSequentialRegex && column.Generator is SelsaRen.DataGenerator.Generators.IRegExpGenerator)
								{
									result = (column.Generator as SelsaRen.DataGenerator.Generators.IRegExpGenerator).
										 GetGeneratedSequentialData((column.Generator as SelsaRen.DataGenerator.Generators.IRegExpGenerator).CounterData,
										 (column.Generator as SelsaRen.DataGenerator.Generators.IRegExpGenerator).Count);
								}
								else
								{
									// A negative length is replaced by 100 before generating.
									if (generator.SelectedColumn.BaseColumn.Length < 0)
									{
										generator.SelectedColumn.BaseColumn.Length = 100;
									}
									result = column.Generator.Count > 100 ? generator.GetGeneratedData(100)
												: generator.GetGeneratedData(-1);   //-1 - all of them
								}
								if (column.Generator is SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator &&
								    !string.IsNullOrEmpty((column.Generator as SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator).ErrorMessage))
								{
									throw new Exception((column.Generator as SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator).ErrorMessage);
								}
							}
						}
						catch (System.Exception ex)
						{
							// Sorts the failure into a column warning or an entry recorded as
							// incorrect. A CSV column-number error and a query cast error are
							// recorded by key. A SQL error from a query generator becomes a
							// warning only if none is set. Python and regex generators always get
							// a fresh warning. The column then gets one EMPTY marker per row in
							// Count, not capped at 100.
							bool isMessage = false;

							if (ex is IndexOutOfRangeException && ex.Message == "The column number is too high")
							{
								ExceptionHelper.CheckAndAdd(returnValue: false, key: colObj, value: GuiStrings.FROM_CSV_ERROR_COL_NUM);
								isMessage = true;
							}
							if (ex is System.Data.SqlClient.SqlException && column.Generator is IQueryGenerator)
							{
								var mes = string.Format("{0}: {1}. {2}", column.ToString(), GuiStrings.FROM_QUERY_NO_VALID_QUERY, "Message: \"" + ex.Message + "\"");
								if (column.Warning == null)
									column.Warning =
										new SelsaRen.DataGenerator.Logging.LogEventArgs(mes, LogLevel.Warning, ex,
											GenerateCommon.Instance.Table,
											column);
								isMessage = true;
							}

							if (ex is System.InvalidCastException && column.Generator is IQueryGenerator)
							{
								var mes = GuiStrings.FROM_QUERY_INCOMPATIBLE_COLUMN;
								ExceptionHelper.CheckAndAdd(returnValue: false, key: colObj, value: mes);
								isMessage = true;
							}

							if (column.Warning == null && !isMessage && column.Generator is IQueryGenerator)
								column.Warning = new SelsaRen.DataGenerator.Logging.LogEventArgs(string.Format("{0}: {1}",
									column.ToString(), ex.Message), LogLevel.Warning, null, GenerateCommon.Instance.Table, column);

							if (column.Generator is SelsaRen.DataGenerator.Generators.IronPython.IPythonGenerator
							    || column.Generator is SelsaRen.DataGenerator.Generators.IRegExpGenerator)
							{
								column.Warning = null;
								column.Warning = new LogEventArgs(string.Format("{0}: {1}",
									column.ToString(), ex.Message), LogLevel.Warning, ex, GenerateCommon.Instance.Table, column);
							}

							var emptyList = new System.Collections.Generic.List<string>();
							for (int i = 0; i < column.Generator.Count; i++)
							{
								emptyList.Add(GuiStrings.EMPTY);
							}

							result = (System.Collections.Generic.IEnumerator<string>)emptyList.GetEnumerator();

							m_tmpData.Clear();
							m_tmpData = emptyList;

							Logger.Info(string.Format("{0}\n{1}",
								 string.Format(GuiStrings.REFRESHING_DATA_COLUMN_FAILED, column.BaseColumn.Name,
								 column.Generator.ToString()),
								 string.Format(GuiStrings.REASON, ex.Message)));
							Logger.Exception(ex);
						}

						#region add column to data source

						// Grid column whose caption equals the column's text, or -1 when the
						// preview has no such column.
						int index =
							 AxPreviewDx.GrdPreviewTable.Columns.Cast<DevExpress.XtraGrid.Columns.GridColumn>().
							 Where(c => c.Caption.Equals(column.ToString())).Select(c => c.AbsoluteIndex).DefaultIfEmpty(-1).First();

						// Failure and incorrect-column markers are written straight into the
						// preview DataTable, row by row, up to its row count.
						if (m_tmpData.Count != 0 && index != -1)
						{
							for (int j = 0; j < m_tmpData.Count && j < AxPreviewDx.Instance.PreviewTable.Rows.Count; j++)
							{
								AxPreviewDx.Instance.PreviewTable.Rows[j][index] = m_tmpData[j];
							}
						}

						if (index == -1 && !AxConnectToDbGenerateDx.IsProject)
							return;

						var rowHandle = 0;
						// When the generator produced a different nonzero number of rows than the
						// grid shows, outside project mode and not for a table generator, the
						// whole table preview is rebuilt with coloring enabled instead of patching
						// cells.
						if (column.Generator.ActualCount != MainForm.Instance.Grid.GridView.RowCount && column.Generator.ActualCount != 0 && !GenerateCommon.Instance.IsProject
							&& !(column.Generator is SelsaRen.DataGenerator.Generators.ITableGenerator))
						{
							AxPreviewDx.Instance.ShouldColor = true;
							Generate(GenerateCommon.Instance.Table);
							return;
						}
						// Writes each value into the grid cell of its row; byte arrays are shown
						// as hex. Image generator values whose text is not "NULL" become bitmaps,
						// and foreign key values are not written. Writing stops at the grid's last
						// row.
						while (result.MoveNext())
						{
							var value = result.Current;
							var val = (value == null) ? SelsaRen.Generate.Properties.GuiStrings.NULL : value.ToString();

							if (value is byte[])
							{
								val = (value is byte[]) ? HexString.GetByteArrayValue(value as byte[]) : value == null ? GuiStrings.NULL : value.ToString();
							}
							if (generator is SelsaRen.DataGenerator.Generators.ImageRandomGenerator && val != "NULL")
							{
								AxPreviewDx.Instance.GvPreview.SetRowCellValue(rowHandle, AxPreviewDx.Instance.GvPreview.Columns[index], (object)BytesToBitmap(value));
							}
							else if (!(generator is SelsaRen.DataGenerator.Generators.ForeignKeyGenerator))
							{
								AxPreviewDx.Instance.GvPreview.SetRowCellValue(rowHandle, AxPreviewDx.Instance.GvPreview.Columns[index], val);
							}

							rowHandle++;
							if (rowHandle >= AxPreviewDx.Instance.GvPreview.RowCount)
								break;

						}
						#endregion
					}

					// Rebinding, refreshing the export preview and locking editing happen even
					// when the column yielded no data.
					AxPreviewDx.Instance.SetDataSource();
					AxPreviewTestDataPaneDx.Instance.GetExportPreview(GenerateCommon.Instance.Table);
					AxPreviewDx.GrdPreviewTable.OptionsBehavior.Editable = false;


					Logger.Info(GuiStrings.REFRESHING_DATA_COLUMN_FINISHED, column.BaseColumn.Name);
				}
				catch (System.Exception ex)
				{
					string mes = string.Format(GuiStrings.REFRESHING_DATA_COLUMN_FAILED, column.BaseColumn.Name,
						 column.Generator.ToString());
					string reason = string.Format(GuiStrings.REASON, ex.Message);

					Logger.Info(string.Format("{0}\n{1}", mes, reason));
					Logger.Exception(ex);
				}

				// Runs after both success and failure, so the grid and the export preview always
				// reflect the latest state.
				AxPreviewDx.Instance.GvPreview.GridControl.RefreshDataSource();
				AxPreviewTestDataPaneDx.Instance.GetExportPreview(GenerateCommon.Instance.Table);
			}
		}
	}
}
