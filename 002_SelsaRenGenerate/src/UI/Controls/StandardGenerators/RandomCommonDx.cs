/*
 * Shared DevExpress base control for random-generator settings that writes minimum and maximum
 * edits into a generator and refreshes the test preview. SetNudTypeValues sends a value through
 * reflection onto the generator property named by the NudTypes member, converting it to that
 * property's current runtime type. OnPropertyChanged shows a notice when unique and nulls are both
 * enabled. If the selected column's generator passes ReadyForGenerate, it regenerates test data.
 * ReadyForGenerate checks ranges per generator type and the column's unique constraint, stores a
 * warning on the selected column on failure, and reports every outcome to ExceptionHelper. All of
 * this reads the selected column from the GenerateCommon singleton.
 */
using System;
using System.Data.SqlTypes;
using System.Reflection;
using System.Windows.Forms;
using SelsaRen.Common.Scripting;
using SelsaRen.Common.UI.Forms;
using SelsaRen.DataGenerator;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.Core.HelperMethods;
using SelsaRen.Generate.Core.GeneratingData;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel.Common;
using DevExpress.XtraEditors;
using SelsaRen.DataGenerator.Logging;

namespace SelsaRen.Generate.UI.Controls.StandardGenerators
{
    public class RandomCommonDx : XtraUserControl
    {
        protected enum NudTypes { MinValue, MaxValue }

        protected void SetNudTypeValues(BaseRandomGenerator generator, object value, object sender, 
            NudTypes type)
        {
            SetProperGenerator(generator, value, type);
        }

        /// <summary>
        /// The property is looked up by the enum member's name, so MinValue and MaxValue must match
        /// the generator's property names exactly. The target type is taken from the property's
        /// current value rather than its declared type. The empty catch means a null current value,
        /// a missing property or a failed conversion leaves the generator unchanged without any
        /// message.
        /// </summary>
        private void SetProperGenerator(IGenerator generator, object value, NudTypes nudTypes)
        {
            try
            {
                Type type = generator.GetType().GetProperty(nudTypes.ToString()).GetValue(generator).GetType();

                if (type == typeof(long))
                {
                    if ((long)value > long.MaxValue || (long)value < long.MinValue)
                        return;
                }

                // SqlDecimal is converted by parsing the value's string form, for example 12.5
                // becomes SqlDecimal.Parse("12.5"). Every other type goes through
                // Convert.ChangeType, so a decimal 10 written to an int property becomes 10.
                object convertedValue = type == typeof(SqlDecimal) ? SqlDecimal.Parse(value.ToString()) : Convert.ChangeType(value, type);
                generator.GetType().GetProperty(nudTypes.ToString()).SetValue(generator, convertedValue);
            }
            catch{}
        }

        public void OnPropertyChanged(BaseGenerator generator, string propertyName)
        {
            GenerateCommon instance = GenerateCommon.Instance;

            // The check runs only when Unique or NullsEnabled changed, and it casts to
            // BaseRandomGenerator, so generators reaching this branch must derive from it.
            if (propertyName == "Unique" || propertyName == "NullsEnabled")
            {
                if ((generator as BaseRandomGenerator).Unique && generator.NullsEnabled)
                {
                    MetroMessage.Info(MainForm.Instance, GuiStrings.UNIQUE_NULL_INFORMATION);
                }
            }

            // The preview is regenerated only when the settings validate. ReadyForGenerate also
            // records warnings as a side effect, so calling it here matters even when nothing is
            // generated.
            if (instance.SelectedColumn != null && ReadyForGenerate(instance.SelectedColumn.Generator))
            {
                TestData.Instance.Generate(instance.SelectedColumn, -2);
            }
        }

        /// <summary>
        /// Numeric and date generators need MinValue strictly below MaxValue, so equal bounds such
        /// as 5 and 5 fail. Generator types not listed fall through as ready.
        /// </summary>
        public static bool ReadyForGenerate(IGenerator generator)
        {
            bool ready = false;

            if (generator is IntRandomGenerator)
            {
                if ((generator as IntRandomGenerator).MinValue < (generator as IntRandomGenerator).MaxValue)
                {
                    ready = true;
                }
            }
            else if (generator is SmallIntRandomGenerator)
            {
                if ((generator as SmallIntRandomGenerator).MinValue < (generator as SmallIntRandomGenerator).MaxValue)
                {
                    ready = true;
                }
            }
            else if (generator is TinyIntRandomGenerator)
            {
                if ((generator as TinyIntRandomGenerator).MinValue < (generator as TinyIntRandomGenerator).MaxValue)
                {
                    ready = true;
                }
            }
            else if (generator is DateTime2RandomGenerator)
            {
                if ((generator as DateTime2RandomGenerator).MinValue < (generator as DateTime2RandomGenerator).MaxValue)
                {
                    ready = true;
                }
            }
            else if (generator is DateRandomGenerator)
            {
                if ((generator as DateRandomGenerator).MinValue < (generator as DateRandomGenerator).MaxValue)
                {
                    ready = true;
                }
            }
            else if (generator is VarCharRandomGenerator)
            {
                // VarChar checks use the currently selected column rather than anything on the
                // generator. MinLength may equal MaxLength. Outside ntext and nchar columns,
                // MaxLength may not exceed the column Precision; for example, Precision 50 with
                // MaxLength 60 fails even when MinLength is 10.
                var native = GenerateCommon.Instance.SelectedColumn.BaseColumn.NativeTypeName;

                if ((generator as VarCharRandomGenerator).MinLength <= (generator as VarCharRandomGenerator).MaxLength)
                {
                    ready = true;
                }

                if (native != "ntext" && native != "nchar" && (generator as VarCharRandomGenerator).MaxLength > GenerateCommon.Instance.SelectedColumn.BaseColumn.Precision)
                {
                    ready = false;
                }
            }
            else
            {
                ready = true;
            }

            LogLevel logLevel = LogLevel.Info;
            string message = "";

            if (!ready)
            {
                message = "Incorrect settings";
                logLevel = LogLevel.Error;
            }

            string tableWithColumnName = $"{GenerateCommon.Instance.SelectedColumn.BaseColumn.ParentName}.{GenerateCommon.Instance.SelectedColumn.BaseColumn.Name}";

            // A unique column demands a unique generator. This overrides any earlier message and
            // fails settings whose ranges were otherwise valid.
            if (GenerateCommon.Instance.SelectedColumn.IsUnique && !generator.Unique)
            {
                logLevel = LogLevel.Error;
                message = "Unique constraint violation";
                ready = false;
            }

            if (!ready)
            {
                // Only the first failure is stored; if the column already has a warning, it is
                // kept and the information panel is not shown again.
                if (GenerateCommon.Instance.SelectedColumn.Warning == null)
                {
                    GenerateCommon.Instance.SelectedColumn.Warning = new LogEventArgs($"{GenerateCommon.Instance.SelectedColumn}: {message}", logLevel, null, GenerateCommon.Instance.Table, GenerateCommon.Instance.SelectedColumn);
                    MainForm.Instance.ShowInformation(true);
                }

                if (logLevel == LogLevel.Warning)
                {
                    ready = true;
                }
            }

            // ExceptionHelper gets every result, ready or not, keyed by the "table.column" name
            // built above.
            ExceptionHelper.CheckAndAdd(ready, tableWithColumnName, generator.ToString(), GenerateCommon.Instance.SelectedColumn);

            return ready;
        }
    }
}
