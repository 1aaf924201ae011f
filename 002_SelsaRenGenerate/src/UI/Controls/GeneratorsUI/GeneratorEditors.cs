using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Generators.WeightedRegexList;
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

        /// <summary>
        /// TypeDescriptor.AddAttributes applies to the whole process, so every PropertyGrid showing
        /// these types uses these editors. This runs once, before the first editor is built.
        /// </summary>
        static GeneratorEditorDx()
        {
            // lists of text are edited a value a line, SQL decimals as text
            TypeDescriptor.AddAttributes(typeof(List<string>), new EditorAttribute(typeof(StringListEditor), typeof(UITypeEditor)));
            TypeDescriptor.AddAttributes(typeof(List<int>), new EditorAttribute(typeof(NumberListEditor), typeof(UITypeEditor)));
            TypeDescriptor.AddAttributes(typeof(SqlDecimal), new TypeConverterAttribute(typeof(SqlDecimalConverter)));
        }

        /// <summary>
        /// The list types given an editor: text and numbers a value a line, any other list as a copy
        /// </summary>
        private static readonly HashSet<Type> s_listTypes = new HashSet<Type> { typeof(List<string>), typeof(List<int>) };

        public GeneratorEditorDx(Column column)
        {
            m_column = column;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(column.Generator))
            {
                // HashSet.Add is false for a type already present, so each other List<T> is
                // registered only once and the string and int lists keep their own editors. Only
                // List<T> properties qualify; arrays and other collections are left as they are.
                if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && s_listTypes.Add(property.PropertyType))
                    TypeDescriptor.AddAttributes(property.PropertyType, new EditorAttribute(typeof(ListCopyEditor), typeof(UITypeEditor)));
            }
            Editor = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = column.Generator, ToolbarVisible = false, HelpVisible = true };
            // A grid item with no property descriptor passes an empty name, which rebuilds no
            // weights.
            Editor.PropertyValueChanged += (sender, e) => OnGeneratorChanged(e.ChangedItem.PropertyDescriptor == null ? string.Empty : e.ChangedItem.PropertyDescriptor.Name);
            Controls.Add(Editor);
            Height = 320;
            var csv = column.Generator as ICSVGenerator;
            var directory = column.Generator as IDirectoryGenerator;
            // A generator of both kinds gets both buttons.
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
            // A cross-column generator gets its subgenerator view; the checks below replace it
            // when one matches, and a null view falls back to the plain editor.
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
                // The action changed the generator outside the grid, so the grid is redrawn. The
                // empty name means no weights are rebuilt.
                Editor.Refresh();
                OnGeneratorChanged(string.Empty);
            };
            Controls.Add(button);
        }

        protected internal void OnGeneratorChanged(string propertyName)
        {
            IGenerator generator = m_column.Generator;
            var weighted = generator as IWeightedRegexListGenerator;
            // Weights are realigned before the kind's helper runs, so the helper sees one weight
            // per value.
            if (weighted != null && propertyName == "Values")
                KeepWeights(weighted);
            var ranged = generator as SelsaRen.DataGenerator.Generators.RangedList.IRangedList;
            if (ranged != null && (propertyName == "ValuesFrom" || propertyName == "ValuesTo"))
                KeepWeights(ranged);
            // The first matching kind wins; a generator of several kinds is handled only as the
            // first.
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
        /// A weight for each value of a weighted list, as AddElement gives them: the ones set stay, new values get the default
        /// </summary>
        private static void KeepWeights(IWeightedRegexListGenerator generator)
        {
            // Values and weights are copied before ClearValues; a null enumerator gives no values,
            // so the list is left empty.
            var values = new List<object>();
            System.Collections.IEnumerator data = generator.GetListData();
            while (data != null && data.MoveNext())
                values.Add(data.Current);
            List<int> weights = generator.ValuesWeight.ToList();
            generator.ClearValues();
            values.ForEach(generator.AddElement);
            // Weights match by position, not by value. With weights [5, 3] and three values the
            // result is [5, 3, default], and removing the first value moves 5 onto what was the
            // second.
            for (int i = 0; i < Math.Min(weights.Count, values.Count); i++)
                generator.ValuesWeight[i] = weights[i];
        }

        /// <summary>
        /// A weight for each range of a ranged list, once it has as many ends as starts: as AddElement gives them
        /// </summary>
        private static void KeepWeights(SelsaRen.DataGenerator.Generators.RangedList.IRangedList generator)
        {
            List<string> from = generator.ValuesFrom, to = generator.ValuesTo;
            // This acts only once the ends match the starts in number and the weights do not. With
            // 3 starts and 2 ends nothing happens; when the third end arrives, two weights are
            // kept and the third range gets the default.
            if (from == null || to == null || from.Count != to.Count || from.Count == generator.ValuesWeight.Count)
                return;
            List<int> weights = generator.ValuesWeight.ToList();
            generator.ClearValues();
            for (int i = 0; i < from.Count; i++)
                generator.AddElement(from[i], to[i]);
            for (int i = 0; i < Math.Min(weights.Count, from.Count); i++)
                generator.ValuesWeight[i] = weights[i];
        }

        /// <summary>
        /// A list of text, a value a line, edited as a new list: the grid then sets the property and tells of the change
        /// </summary>
        internal class StringListEditor : UITypeEditor
        {
            /// <summary>
            /// This is built by name from System.Design. If that assembly cannot be loaded,
            /// Type.GetType returns null and creating the editor throws.
            /// </summary>
            private readonly UITypeEditor m_lines = (UITypeEditor)Activator.CreateInstance(Type.GetType("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), typeof(List<string>));

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The grid sets the property and raises PropertyValueChanged only when the
                // returned list is a different object, so a copy is edited. A null list opens as
                // an empty one.
                return m_lines.EditValue(context, provider, new List<string>((List<string>)value ?? new List<string>()));
            }
        }

        /// <summary>
        /// A list of any other type, edited in the collection editor as a copy: the grid then sets it and tells of the change
        /// </summary>
        internal class ListCopyEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                Type type = value != null ? value.GetType() : context.PropertyDescriptor.PropertyType;
                var items = (UITypeEditor)Activator.CreateInstance(Type.GetType("System.ComponentModel.Design.CollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), type);
                // The copy uses the list's constructor that takes a collection. With no value, the
                // type comes from the property and a new empty list is edited.
                return items.EditValue(context, provider, value == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, value));
            }
        }

        /// <summary>
        /// A list of whole numbers (weights), a value a line, edited as a new list
        /// </summary>
        internal class NumberListEditor : StringListEditor
        {
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Numbers round-trip in the current culture, and blank lines are dropped: "5", "",
                // "10" gives [5, 10]. Any other non-number line makes int.Parse throw.
                var lines = (List<string>)base.EditValue(context, provider, ((List<int>)value ?? new List<int>()).ConvertAll(n => n.ToString(CultureInfo.CurrentCulture)));
                return lines.Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => int.Parse(l, CultureInfo.CurrentCulture)).ToList();
            }
        }

        /// <summary>
        /// SQL decimals (an incremental's start and step, a random's bounds) read from text
        /// </summary>
        internal class SqlDecimalConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // The culture passed in is not used for parsing. Only text is converted here;
                // other sources go to the base.
                return value is string ? SqlDecimal.Parse((string)value) : base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// A connection to the connected database for a generator that reads from it
        /// </summary>
        protected static SqlConnection LiveConnection()
        {
            // No connection string gives null, which leaves the generator without a connection; a
            // query generator is then reported not ready.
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
            // This happens only when no connection is set, so a connection kept with the generator
            // stays.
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
            // The last editor built is the one OnGeneratorChanged calls.
            Instance = this;
            var generator = column.Generator as IQueryGenerator;
            if (generator != null && generator.Connection == null)
                generator.Connection = LiveConnection();
        }

        public static AxFromQueryDx Instance { get; private set; }

        /// <summary>
        /// Whether the generator has a connection and a query (or an existing query file) to run, and its last run did not fail
        /// (the failure's warning then stays)
        /// </summary>
        public bool ReadyForGenerate(Column column, IQueryGenerator generator)
        {
            // A text query counts if it is not blank; a query file counts only if it exists.
            bool hasQuery = generator.Connection != null && (!string.IsNullOrWhiteSpace(generator.Query) ||
                            (!string.IsNullOrEmpty(generator.QueryFile) && File.Exists(generator.QueryFile)));
            string message = GuiStrings.FROM_QUERY_NO_VALID_QUERY;
            // Without a connection and a query the column gets an error. With them, a warning is
            // cleared only when the generator reports none, so a failed run's warning stays.
            if (!hasQuery)
                column.Warning = new LogEventArgs($"{column}: {message}", LogLevel.Error, null, GenerateCommon.Instance.Table, column);
            else if (!generator.HasWarning)
                column.Warning = null;
            bool ready = hasQuery && !generator.HasWarning;
            ExceptionHelper.CheckAndAdd(ready, $"{column.BaseColumn.ParentName}.{column.BaseColumn.Name}", message);
            return ready;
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
        /// <summary>
        /// The base keeps its column private, so this editor keeps its own reference.
        /// </summary>
        private readonly Column m_column;

        public AxManualForeignKeyGeneratorDx(Column column) : base(column)
        {
            m_column = column;
            var generator = column.Generator as SelsaRen.DataGenerator.Generators.Other.ManualForeignKeyGenerator;
            var source = generator == null ? null : generator.TableGenerator;
            if (source != null && source.Connection == null)
                source.Connection = LiveConnection();
            // the parent table and the column of it whose values the column takes
            var tables = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
            var columns = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            // The tables are listed once, when the editor is built.
            tables.Items.AddRange(GenerateCommon.Instance.Tables.ToArray());
            tables.SelectedIndexChanged += (sender, e) =>
            {
                columns.Items.Clear();
                columns.Items.AddRange(((SelsaRen.DataGenerator.Objects.Table)tables.SelectedItem).Generator.Columns.ToArray());
            };
            // the parent kept by the generator (a reopened project) is shown chosen
            if (source != null && source.ColumnName != null)
            {
                tables.SelectedItem = GenerateCommon.Instance.Tables.FirstOrDefault(t => t.BaseTable.QualifiedName == source.TableName);
                columns.SelectedItem = columns.Items.Cast<Column>().FirstOrDefault(c => "[" + c.BaseColumn.ParentName + "].[" + c + "]" == source.ColumnName);
            }
            columns.SelectedIndexChanged += (sender, e) => SetParent((SelsaRen.DataGenerator.Objects.Table)tables.SelectedItem, (Column)columns.SelectedItem);
            var parent = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            parent.Controls.Add(tables);
            parent.Controls.Add(columns);
            Controls.Add(parent);
        }

        /// <summary>
        /// The column's values come from the parent's column: its rows in the connected database, else its generator
        /// </summary>
        public void SetParent(SelsaRen.DataGenerator.Objects.Table table, Column parent)
        {
            var source = GeneratorFactory.Instance.GetGenerator(m_column, DataGeneratorProject.GeneratorType.GT_TABLE) as ITableGenerator;
            // The type is set even when no table generator is made; the kept one then stays
            // unchanged.
            m_column.GeneratorType = DataGeneratorProject.GeneratorType.GT_MANUAL_FK;
            if (source == null)
                return;
            source.TableName = table.BaseTable.QualifiedName;
            source.ColumnName = "[" + table.BaseTable.Name + "].[" + parent.BaseColumn.Name + "]";
            // Each choice gets a new, unopened connection that replaces the previous one.
            source.Connection = LiveConnection();
            ((SelsaRen.DataGenerator.Generators.Other.ManualForeignKeyGenerator)m_column.Generator).TableGenerator = source;
            Editor.Refresh();
            OnGeneratorChanged(string.Empty);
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
        private readonly CrossColumnGenerator m_generator;
        private readonly FlowLayoutPanel m_sources = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };

        protected CrossColumnEditorDx(CrossColumnGenerator generator, Control nullableView) : base(generator.SelectedColumn)
        {
            m_generator = generator;
            Controls.Add(m_sources);
            ShowSources();
            // Handlers run in subscription order, so this runs after the base's
            // OnGeneratorChanged. The boxes are rebuilt because a property change can change
            // ColumnCount.
            Editor.PropertyValueChanged += (sender, e) => ShowSources();
            if (nullableView != null)
            {
                nullableView.Dock = DockStyle.Bottom;
                Controls.Add(nullableView);
            }
        }

        /// <summary>
        /// For each column the formula takes, the table's columns that fit it
        /// </summary>
        private void ShowSources()
        {
            m_sources.Controls.Clear();
            for (int i = 0; i < m_generator.ColumnCount; i++)
            {
                // A for loop's variable is one variable for all passes. Each handler captures its
                // own copy; otherwise every box would write at index ColumnCount.
                int index = i;
                var names = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
                names.Items.AddRange(CrossColumnDataSources.ReferencedColumns.ToArray());
                // This is set before the handler is attached, so showing the current name neither
                // calls SetColumnName nor regenerates.
                names.SelectedItem = m_generator.GetColumnName(i);
                names.SelectedIndexChanged += (sender, e) =>
                {
                    // First throws if no column of the current table has the chosen name.
                    Column source = GenerateCommon.Instance.Table.Generator.Columns.First(c => c.ToString() == (string)names.SelectedItem);
                    m_generator.SetColumnName(index, source.ToString(), source.Generator);
                    Editor.Refresh();
                    OnGeneratorChanged(string.Empty);
                };
                m_sources.Controls.Add(names);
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
