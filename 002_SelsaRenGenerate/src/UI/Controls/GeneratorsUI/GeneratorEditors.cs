using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls.GeneratorsUI
{
    /// <summary>
    /// An editor of a generator's settings: its properties, changed in place
    /// </summary>
    public class GeneratorEditorDx : XtraUserControl
    {
        protected GeneratorEditorDx(object generator)
        {
            Editor = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = generator, ToolbarVisible = false, HelpVisible = true };
            Controls.Add(Editor);
            Height = 320;
        }

        public PropertyGrid Editor { get; private set; }

        /// <summary>
        /// A connection to the connected database for a generator that reads from it
        /// </summary>
        protected static SqlConnection LiveConnection()
        {
            string connectionString = ConnectionManager.Instance.ConnectionString;
            return string.IsNullOrEmpty(connectionString) ? null : new SqlConnection(connectionString);
        }
    }
}

namespace SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.Table
{
    /// <summary>
    /// The editor of a generator that takes its values from a table or view of the connected database
    /// </summary>
    public class AxFromTableDx : GeneratorEditorDx
    {
        public AxFromTableDx(Column column) : base(column.Generator)
        {
            var generator = column.Generator as ITableGenerator;
            if (generator != null && generator.Connection == null)
                generator.Connection = LiveConnection();
        }
    }
}

namespace SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.Query
{
    /// <summary>
    /// The editor of a generator that takes its values from a query against the connected database
    /// </summary>
    public class AxFromQueryDx : GeneratorEditorDx
    {
        public AxFromQueryDx(Column column) : base(column.Generator)
        {
            Instance = this;
            var generator = column.Generator as IQueryGenerator;
            if (generator != null && generator.Connection == null)
                generator.Connection = LiveConnection();
        }

        public static AxFromQueryDx Instance { get; private set; }

        /// <summary>
        /// Whether the generator has a query (or an existing query file) to run
        /// </summary>
        public bool ReadyForGenerate(Column column, IQueryGenerator generator)
        {
            bool hasQuery = !string.IsNullOrWhiteSpace(generator.Query) ||
                            (!string.IsNullOrEmpty(generator.QueryFile) && File.Exists(generator.QueryFile));
            string message = GuiStrings.FROM_QUERY_NO_VALID_QUERY;
            column.Warning = hasQuery ? null : new LogEventArgs($"{column}: {message}", LogLevel.Error, null, GenerateCommon.Instance.Table, column);
            ExceptionHelper.CheckAndAdd(hasQuery, $"{column.BaseColumn.ParentName}.{column.BaseColumn.Name}", message);
            return hasQuery;
        }
    }
}

namespace SelsaRen.Generate.UI.Controls.GeneratorsUI.StandardGenerators.ManualForeignKey
{
    /// <summary>
    /// The editor of a foreign key that the user points at a table and column
    /// </summary>
    public class AxManualForeignKeyGeneratorDx : GeneratorEditorDx
    {
        public AxManualForeignKeyGeneratorDx(Column column) : base(column.Generator)
        {
            var generator = column.Generator as SelsaRen.DataGenerator.Generators.Other.ManualForeignKeyGenerator;
            var source = generator == null ? null : generator.TableGenerator;
            if (source != null && source.Connection == null)
                source.Connection = LiveConnection();
        }
    }
}

namespace SelsaRen.Generate.UI.Controls.GeneratorsUI.CrossColumnGenerators.ccSubgenerators
{
    /// <summary>
    /// The editor of a cross-column generator: its formula and columns, with the column's null settings below
    /// </summary>
    public class CrossColumnEditorDx : GeneratorEditorDx
    {
        protected CrossColumnEditorDx(CrossColumnGenerator generator, Control nullableView) : base(generator)
        {
            if (nullableView != null)
            {
                nullableView.Dock = DockStyle.Bottom;
                Controls.Add(nullableView);
            }
        }
    }

    public class axFormulaColumnFunctionDx : CrossColumnEditorDx
    {
        public axFormulaColumnFunctionDx(CrossColumnGenerator generator, Control nullableView) : base(generator, nullableView)
        {
        }
    }

    public class axTwoColumnsDx : CrossColumnEditorDx
    {
        public axTwoColumnsDx(CrossColumnGenerator generator, Control nullableView) : base(generator, nullableView)
        {
        }
    }

    public class axOneColumnDx : CrossColumnEditorDx
    {
        public axOneColumnDx(CrossColumnGenerator generator, Control nullableView) : base(generator, nullableView)
        {
        }
    }

    public class axFormulaTwoColumnsDx : CrossColumnEditorDx
    {
        public axFormulaTwoColumnsDx(CrossColumnGenerator generator, Control nullableView) : base(generator, nullableView)
        {
        }
    }
}
