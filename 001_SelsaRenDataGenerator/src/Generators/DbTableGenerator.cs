using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SelsaRen.Common.Scripting;
using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.OutputGenerators;
using SelsaRen.DataGenerator.OutputGenerators.Excel;
using SelsaRen.DataGenerator.OutputGenerators.Json;
using SelsaRen.DataGenerator.OutputGenerators.LiveDB;
using SelsaRen.DataGenerator.OutputGenerators.Sql;
using SelsaRen.DataGenerator.OutputGenerators.Text;
using SelsaRen.DataGenerator.OutputGenerators.Xml;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// How the rows of one table are generated: how many, from which columns, into which output
    /// </summary>
    [Serializable]
    public class DbTableGenerator
    {
        public enum TableGenerationCountType
        {
            GENERATE_BY_COUNT,
            GENERATE_BY_PERCENT,
            GENERATE_BY_TIME
        }

        public DbTableGenerator()
        {
            Columns = new List<Column>();
            CountRows = 100;
            CountPercent = 100;
            CountTime = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// Folder of the files an export writes (the SQL export's single file goes there too)
        /// </summary>
        public static string ExportPath { get; set; }

        [XmlIgnore]
        public SqlTable BaseTable { get; set; }

        public List<Column> Columns { get; set; }

        public int CountRows { get; set; }

        /// <summary>
        /// Rows as a percentage of CountRefTable's rows (GENERATE_BY_PERCENT)
        /// </summary>
        public int CountPercent { get; set; }

        [XmlIgnore]
        public DbTableGenerator CountRefTable { get; set; }

        [XmlIgnore]
        public TimeSpan CountTime { get; set; }

        /// <summary>
        /// CountTime as text, for project files
        /// </summary>
        public string GenerationTime
        {
            get { return CountTime.ToString(); }
            set { CountTime = TimeSpan.Parse(value); }
        }

        public TableGenerationCountType GenerationCountType { get; set; }

        /// <summary>
        /// In a generation by time, stop also at CountRows
        /// </summary>
        public bool UseCountInTimeGeneration { get; set; }

        public bool ClearData { get; set; }

        /// <summary>
        /// The table's name; a project file keeps it for the table it is read into
        /// </summary>
        public string TableName
        {
            get { return BaseTable == null ? m_tableName : BaseTable.Name; }
            set { m_tableName = value; }
        }

        /// <summary>
        /// owner.name
        /// </summary>
        public string TableSchemaName
        {
            get { return BaseTable == null ? m_tableSchemaName : BaseTable.Owner + "." + BaseTable.Name; }
            set { m_tableSchemaName = value; }
        }

        private string m_tableName;
        private string m_tableSchemaName;

        /// <summary>
        /// The columns whose values are written: checked, with a generator, and not filled by the server
        /// (identity columns only when the output writes them)
        /// </summary>
        private List<Column> OutputColumns(bool withIdentity)
        {
            return Columns.Where(c => c.Checked && c.Generator != null && (c.BaseColumn == null
                || !c.BaseColumn.IsComputed && !c.BaseColumn.IsTimestamp && (withIdentity || !c.BaseColumn.IsIdentity))).ToList();
        }

        public void GenerateOutput(IOutputGenerator output, DataGeneratorProjectSettings projectSettings)
        {
            output.GenerateOutput(projectSettings);
        }

        /// <summary>
        /// Writes the table's rows to path (a folder, or a connection string for GT_OUTPUT_LIVE); returns the rows written
        /// </summary>
        public int GenerateOutput(string path, BaseOutputGenerator.OutputGeneratorType outputType, DataGeneratorProjectSettings projectSettings,
            EventHandler<DataGeneratorProject.OutputProgressEventArgs> progressListener, string tableNamePopulatePrefix,
            string tableNameTagPrefix, string allTableName, string serverName, string databaseName)
        {
            bool live = outputType == BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_LIVE;
            List<Column> columns = OutputColumns(live || GlobalOptions.Instance.ScriptOptions.SetIdentityInsertOn);
            List<IGenerator> generators = columns.Select(c => c.Generator).ToList();
            foreach (Column column in Columns.Where(c => c.Generator != null))
                column.Generator.Count = CountRows;
            string[] names = columns.Select(c => c.ToString()).ToArray();
            string file = Path.Combine(path ?? string.Empty, BaseTable.Name.Replace(@"\", "").Replace("/", ""));
            if (!live)
                ExportPath = path;

            BaseOutputGenerator output;
            switch (outputType)
            {
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_SQL:
                    output = new SqlFileOutputGenerator(generators, SqlFileOutputGenerator.ExportToOneFile ? file + ".sql" : Fresh(file + ".sql"),
                        BaseTable.Owner, BaseTable.Name, names) { Table = BaseTable };
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_TEXT:
                    output = new TextOutputGenerator(generators, Fresh(file + ".csv"), BaseTable.Name, names.ToList());
                    output.GetDataWriter().DateFormat = GlobalOptions.Instance.ScriptOptions.DateFormat;
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_XML:
                    output = new XmlOutputGenerator(generators, Fresh(file + ".xml"), columns.ToDictionary(c => c.ToString().Replace(" ", string.Empty), c => c.CSharpType), BaseTable.Name);
                    output.GetDataWriter().DateFormat = GlobalOptions.Instance.ScriptOptions.DateFormat;
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_JSON:
                    output = new JsonFileOutputGenerator(generators, Fresh(file + ".json"), BaseTable.Owner, BaseTable.Name, names);
                    break;
                case BaseOutputGenerator.OutputGeneratorType.GT_OUTPUT_EXCEL:
                    output = new ExcelOutputGenerator(generators, Fresh(file + ".xlsx"), BaseTable.Name, names, projectSettings);
                    break;
                default:
                    output = new LiveDBOutputGenerator(generators, path, BaseTable.QualifiedName, GenerationCountType, names, GlobalOptions.Instance.ScriptOptions.BatchSize);
                    break;
            }
            output.ProgresssListener = progressListener;
            output.GenerateOutput(projectSettings);
            int rows = output.GetDataWriter().RowsWritten;
            // the rows the table got (fewer when a unique source runs out): foreign keys to it take these values
            foreach (Column column in Columns.Where(c => c.Generator != null))
                column.Generator.Count = rows;
            return rows;
        }

        private static string Fresh(string file)
        {
            if (File.Exists(file))
                File.Delete(file);
            return file;
        }

        public void RunBeforeGeneration(IConnection connection)
        {
            foreach (Column column in Columns.Where(c => c.Checked && c.Generator != null))
                column.Generator.RunBeforeGeneration(connection);
        }

        public void RunAfterGeneration()
        {
            foreach (Column column in Columns.Where(c => c.Checked && c.Generator != null))
                column.Generator.RunAfterGeneration();
        }
    }
}
