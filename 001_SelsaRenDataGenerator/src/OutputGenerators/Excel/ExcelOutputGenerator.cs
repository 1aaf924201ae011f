/*
 * Connects generators or a data reader to an ExcelDataWriter, which each constructor creates.
 * Export runs the base GenerateOutput and then reports progress for the table; GetData, which
 * relies on the generator list kept by the table-based constructor, pulls preview rows into the
 * writer and returns the sheet as tab-separated text without saving it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.OutputGenerators.Excel
{
	public sealed class ExcelOutputGenerator : BaseOutputGenerator
	{
		public
			ExcelOutputGenerator(IEnumerable<IGenerator> generator, string fileName, string tableName, string[] columnName, DataGeneratorProjectSettings projectSettings) : base(generator)
		{
			DataWriter = new ExcelDataWriter(fileName, tableName, columnName);
			m_table = tableName;
		}

		public 
			ExcelOutputGenerator(IEnumerable<IGenerator> generators, Table table, string[] columnNames, DataGeneratorProjectSettings dataGeneratorProjectSettings) : base(generators)
		{
			// The table's owner is passed as the table name, which sets the sheet name when
			// separate sheets are on.
			DataWriter = new ExcelDataWriter(string.Empty, table.BaseTable.Owner, columnNames);
			this.generators = generators;
			this.table = table;
			this.columnNames = columnNames;
			this.dataGeneratorProjectSettings = dataGeneratorProjectSettings;
		}

		public  
			ExcelOutputGenerator(IDataReader reader, string fileName, string tableName) : base(reader)
		{
			DataWriter = new ExcelDataWriter(fileName, tableName, m_columns.ToArray());
		}

		public override void 
			GenerateOutput(DataGeneratorProjectSettings projectSettings)
		{
			base.GenerateOutput(projectSettings);

			// Reports progress only when a listener is attached and this table is not already the
			// current one.
			if (ProgresssListener != null && m_table != DataGeneratorProject.OutputProgressEventArgs.CurrentTable)
			{
				ProgresssListener(this, new DataGeneratorProject.OutputProgressEventArgs(m_dataWriter.RowsWritten, m_table, Actions.Exporting));
			}
		}

		internal string GetData()
		{
			var writer = (ExcelDataWriter)DataWriter;
			List<IEnumerator> rows = PreviewData.Transfer(generators.ToList());
			// Stops as soon as any enumerator is null or exhausted, so the preview has as many
			// rows as its shortest column.
			while (rows.All(r => r != null && r.MoveNext()))
				writer.WriteNextRow(rows.Select(r => r.Current).ToArray());
			return writer.GetText();
        }

		private string m_table;
		private IEnumerable<IGenerator> generators;
		private Table table;
		private string[] columnNames;
		private DataGeneratorProjectSettings dataGeneratorProjectSettings;
	}
}
