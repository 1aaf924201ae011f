using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.Core;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.UI.Controls.StandardGenerators;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls.GeneratorsUI
{
    /// <summary>
    /// The editor of a column's generator: its properties, changed in place. Each change is checked by the helper of
    /// the generator's kind (random, CSV, directory, regular expression, list), and the preview is refreshed.
    /// </summary>
    public class GeneratorEditorDx : RandomCommonDx
    {
        private readonly Column m_column;

        public GeneratorEditorDx(Column column)
        {
            m_column = column;
            Editor = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = column.Generator, ToolbarVisible = false, HelpVisible = true };
            Editor.PropertyValueChanged += (sender, e) => OnGeneratorChanged(e.ChangedItem.PropertyDescriptor == null ? string.Empty : e.ChangedItem.PropertyDescriptor.Name);
            Controls.Add(Editor);
            Height = 320;
            var csv = column.Generator as ICSVGenerator;
            var directory = column.Generator as IDirectoryGenerator;
            if (csv != null)
                AddButton(GuiStrings.Load_text_or_csv_file, () => CsvHelper.LoadFile(csv));
            if (directory != null)
                AddButton(GuiStrings.SELECT_FOLDER, () => DirectoryHelper.LoadDirectory(directory));
        }

        public PropertyGrid Editor { get; private set; }

        /// <summary>
        /// The editor of the column's generator
        /// </summary>
        public static Control For(Column column)
        {
            var crossColumn = column.Generator as CrossColumnGenerator;
            Control editor = crossColumn == null ? null : CrossColumnHelper.GetSubgeneratorView(crossColumn, null);
            if (column.Generator is SelsaRen.DataGenerator.Generators.Other.ManualForeignKeyGenerator)
                editor = new StandardGenerators.ManualForeignKey.AxManualForeignKeyGeneratorDx(column);
            else if (column.Generator is ITableGenerator)
                editor = new StandardGenerators.Table.AxFromTableDx(column);
            else if (column.Generator is IQueryGenerator)
                editor = new StandardGenerators.Query.AxFromQueryDx(column);
            return editor ?? new GeneratorEditorDx(column);
        }

        private void AddButton(string text, Action action)
        {
            var button = new Button { Text = text, Dock = DockStyle.Top, Height = 26 };
            button.Click += (sender, e) =>
            {
                action();
                Editor.Refresh();
                OnGeneratorChanged(string.Empty);
            };
            Controls.Add(button);
        }

        private void OnGeneratorChanged(string propertyName)
        {
            IGenerator generator = m_column.Generator;
            if (generator is BaseRandomGenerator)
                OnPropertyChanged((BaseGenerator)generator, propertyName);
            else if (generator is ICSVGenerator)
                CsvHelper.ActionOnPropertyChanged((ICSVGenerator)generator);
            else if (generator is IDirectoryGenerator)
                DirectoryHelper.ActionOnPropertyChanged((IDirectoryGenerator)generator);
            else if (generator is IRegExpGenerator)
                RegularExpressionHelper.OnPropertyChanged(generator, propertyName);
            else
            {
                if (generator is IListGenerator)
                    ListHelper<object>.ReadyForGenerate(m_column, (IListGenerator)generator);
                else if (generator is IQueryGenerator)
                    StandardGenerators.Query.AxFromQueryDx.Instance.ReadyForGenerate(m_column, (IQueryGenerator)generator);
                TestData.Instance.Generate(m_column, -2);
            }
            UIHelper.UpdateTreeview(m_column);
            WarningsManager.Instance.Manage();
        }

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
        public AxFromTableDx(Column column) : base(column)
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
        public AxFromQueryDx(Column column) : base(column)
        {
            Instance = this;
            var generator = column.Generator as IQueryGenerator;
            if (generator != null && generator.Connection == null)
                generator.Connection = LiveConnection();
        }

        public static AxFromQueryDx Instance { get; private set; }

        /// <summary>
        /// Whether the generator has a query (or an existing query file) to run, and its last run did not fail
        /// (the failure's warning then stays)
        /// </summary>
        public bool ReadyForGenerate(Column column, IQueryGenerator generator)
        {
            bool hasQuery = !string.IsNullOrWhiteSpace(generator.Query) ||
                            (!string.IsNullOrEmpty(generator.QueryFile) && File.Exists(generator.QueryFile));
            string message = GuiStrings.FROM_QUERY_NO_VALID_QUERY;
            if (!hasQuery)
                column.Warning = new LogEventArgs($"{column}: {message}", LogLevel.Error, null, GenerateCommon.Instance.Table, column);
            else if (!generator.HasWarning)
                column.Warning = null;
            ExceptionHelper.CheckAndAdd(hasQuery && !generator.HasWarning, $"{column.BaseColumn.ParentName}.{column.BaseColumn.Name}", message);
            return hasQuery && !generator.HasWarning;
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
        public AxManualForeignKeyGeneratorDx(Column column) : base(column)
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
        protected CrossColumnEditorDx(CrossColumnGenerator generator, Control nullableView) : base(generator.SelectedColumn)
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
