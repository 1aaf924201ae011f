/*
 * Base settings control for random data generators, which writes edited bounds into a generator
 * and checks whether the selected column's generator can run. SetNudTypeValues hands a new bound
 * to SetProperGenerator, which uses reflection to convert it to the runtime type of the
 * generator's MinValue or MaxValue property and store it there. OnPropertyChanged warns about a
 * unique-and-nulls combination, then calls ReadyForGenerate on
 * GenerateCommon.Instance.SelectedColumn's generator and asks TestData to generate for that column
 * if it passes. ReadyForGenerate compares bounds for each generator type, checks the column's
 * unique constraint, and sets or clears the column's Warning.
 */
namespace SelsaRen.Generate.UI.Controls.StandardGenerators
{
    using System;
    using Common.UI.Controls;
    using DataGenerator.Generators;
    using DataGenerator.Logging;
    using Core.GeneratingData;
    using System.Data.SqlTypes;
    using ViewModel.Common;

    /// <summary>
    /// Base class for all random data generator settings controls
    /// </summary>
    public class RandomCommon : AxUserControl
    {
        /// <summary>
        /// Based on generator and selected type sets value of specific NumericUpDown
        /// </summary>
        /// <param name="generator">Generator whose value will be updated</param>
        /// <param name="value">New value of generator</param>
        /// <param name="sender">Specific NumericUpDown that will be updated</param>
        /// <param name="type">Maximum or minimum type options</param>
        protected void SetNudTypeValues(BaseRandomGenerator generator, object value, object sender, NudTypes type)
        {
            // The value is passed on as it is, and SetProperGenerator converts it to the
            // property's type.
            SetProperGenerator(generator, value, type);
        }

        /// <summary>
        /// Sets value to proper type
        /// </summary>
        /// <param name="generator">Generator that holds the value</param>
        /// <param name="value">Old value that needs to convert</param>
        /// <param name="nudTypes">Type of new value</param>
        private void SetProperGenerator(IGenerator generator, object value, NudTypes nudTypes)
        {
            try
            {
                // The current value of the property named by the enum member is read to learn its
                // runtime type, so the enum member names must match the generator's property names
                // exactly; if the property is missing or holds null, the exception is swallowed by
                // the catch below.
                Type concreteType = generator.GetType().GetProperty(nudTypes.ToString()).GetValue(generator).GetType();

                if (concreteType == typeof(long))
                {
                    if ((long) value > long.MaxValue || (long) value < long.MinValue)
                    {
                        return;
                    }
                }

                // SqlDecimal is not a target Convert.ChangeType can use, so the value's string
                // form is parsed instead: for example, 12.5m becomes "12.5" and then SqlDecimal
                // 12.5. Other types are converted directly, for example decimal 5 to int 5.
                object newValue = concreteType == typeof(SqlDecimal) ? SqlDecimal.Parse(value.ToString()) : Convert.ChangeType(value, concreteType);
                generator.GetType().GetProperty(nudTypes.ToString()).SetValue(generator, newValue);
            }
            catch (Exception)
            {
                //do nothing, some values (empty string) causing exceptions
            }
        }

        /// <summary>
        /// Types of Nud Max Min values
        /// </summary>
        protected enum NudTypes
        {
            /// <summary>
            /// Minimum value
            /// </summary>
            MinValue,
            /// <summary>
            /// Maximum value
            /// </summary>
            MaxValue
        }

        /// <summary>
        /// Runs after a generator property changes, and the generator is cast to
        /// BaseRandomGenerator, so other generator types would throw here.
        /// </summary>
        public  void OnPropertyChanged(BaseGenerator generator, string propertyName)
        {
            var generateCommon = GenerateCommon.Instance;

            if (propertyName == "Unique" || propertyName == "NullsEnabled")
            {
                if (((BaseRandomGenerator)generator).Unique && generator.NullsEnabled)
                {
                    MetroMessageEx.Info(Properties.GuiStrings.UNIQUE_NULL_INFORMATION);
                }
            }

            // The check uses the selected column's generator, not the argument, and as a side
            // effect it also sets or clears that column's warning.
            if(generateCommon.SelectedColumn != null && ReadyForGenerate(generateCommon.SelectedColumn.Generator))
                TestData.Instance.Generate(generateCommon.SelectedColumn, -2);
        }

        /// <summary>
        /// Returns whether the generator's settings are usable, records a Warning on the selected
        /// column when they are not, and reports the outcome through ExceptionHelper.CheckAndAdd.
        /// </summary>
        public static bool ReadyForGenerate(IGenerator generator)
        {
            bool result = false;

            // The integer and date generators need strict MinValue < MaxValue, so min 5 and max 5
            // fails, while VarChar allows equal lengths; any other generator type passes this
            // step.
            if (generator is IntRandomGenerator)
            {
                if ((generator as IntRandomGenerator).MinValue < (generator as IntRandomGenerator).MaxValue)
                {
                    result = true;
                }
            }
            else if (generator is SmallIntRandomGenerator)
            {
                if ((generator as SmallIntRandomGenerator).MinValue < (generator as SmallIntRandomGenerator).MaxValue)
                {
                    result = true;
                }
            }
            else if (generator is TinyIntRandomGenerator)
            {
                if ((generator as TinyIntRandomGenerator).MinValue < (generator as TinyIntRandomGenerator).MaxValue)
                {
                    result = true;
                }
            }
            else if (generator is DateTime2RandomGenerator)
            {
                if ((generator as DateTime2RandomGenerator).MinValue < (generator as DateTime2RandomGenerator).MaxValue)
                {
                    result = true;
                }
            }
            else if (generator is DateRandomGenerator)
            {
                if ((generator as DateRandomGenerator).MinValue < (generator as DateRandomGenerator).MaxValue)
                {
                    result = true;
                }
            }
            else if (generator is VarCharRandomGenerator)
            {
                if ((generator as VarCharRandomGenerator).MinLength <= (generator as VarCharRandomGenerator).MaxLength)
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            LogLevel logLevel = LogLevel.None;
            string message = "";

            if (!result)
            {
                message = "Incorrect settings";
                logLevel = LogLevel.Error;
            }

            // This reads SelectedColumn without a null check, so callers must make sure a column
            // is selected, as OnPropertyChanged does.
            var concat = $"{GenerateCommon.Instance.SelectedColumn.BaseColumn.ParentName}.{GenerateCommon.Instance.SelectedColumn.BaseColumn.Name}";

            // A unique column needs a unique generator, and this check overrides a bounds result
            // that passed, replacing any earlier message.
            if (GenerateCommon.Instance.SelectedColumn.IsUnique && !generator.Unique)
            {
                logLevel = LogLevel.Error;
                message = "Unique constraint violation";
                result = false;
            }

            if (result)
            {
                GenerateCommon.Instance.SelectedColumn.Warning = null;
            }
            else
            {
                GenerateCommon.Instance.SelectedColumn.Warning = new LogEventArgs($"{GenerateCommon.Instance.SelectedColumn}: {message}", logLevel, null, GenerateCommon.Instance.Table, GenerateCommon.Instance.SelectedColumn);

                if (logLevel == LogLevel.Warning)
                {
                    result = true;
                }
            }

            // The final result is reported under the key "ParentName.Name" together with the
            // generator's string form.
            Core.HelperMethods.ExceptionHelper.CheckAndAdd(result, concat, generator.ToString());

            return result;
        }

    }
}
