using System.Windows.Forms;
using SelsaRen.Common.UI;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.Generate.UI.Controls.GeneratorsUI.CrossColumnGenerators.ccSubgenerators;
using System;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.UI.Controls
{
    public class CrossColumnHelper
    {
        /// <summary>
        /// Method for generating subgenerator control based on selected type.
        /// </summary>
        /// <param name="crossColumnGenerator">Parameter of the CrossColumnGenerator type.</param>
        /// <param name="nullableView">Parameter of the Control type.</param>
        /// <returns>Returns the control for specific subgenerator if the subgenerator type corresponding to the particular type</returns>
        internal static Control GetSubgeneratorView(CrossColumnGenerator crossColumnGenerator, Control nullableView)
        {
            // Returns null for an unknown subtype, so callers must handle a missing view.
            switch (crossColumnGenerator.GeneratorSubType)
            {
                case CrossColumnGeneratorType.TYPE_CALCULATION:
                    return new axFormulaColumnFunctionDx(crossColumnGenerator, nullableView);
                case CrossColumnGeneratorType.TYPE_INITIALS:
                    return new axTwoColumnsDx(crossColumnGenerator, nullableView);
                case CrossColumnGeneratorType.TYPE_AGE:
                case CrossColumnGeneratorType.TYPE_VOTE:
                case CrossColumnGeneratorType.TYPE_GREATER_THAN:
                case CrossColumnGeneratorType.TYPE_LESS_THAN:
                    // These subtypes take a single source column.
                    return new axOneColumnDx(crossColumnGenerator, nullableView);
                case CrossColumnGeneratorType.TYPE_PERCENT:
                    // Percent uses the two-column view, matching [Column0] and [Column1] in its
                    // default expression.
                    return new axFormulaTwoColumnsDx(crossColumnGenerator, nullableView);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Method for getting the info about default values of the subgenerator.
        /// </summary>
        /// <param name="subgeneratorType">Parameter of the CrossColumnGeneratorType type.</param>
        /// <returns>Returns the string which will be placed as expression in the expression box.</returns>
        internal static string GetDefaultExpression(CrossColumnGeneratorType subgeneratorType)
        {
            // Provides the starting expression; [Column0] and [Column1] refer to the chosen source
            // columns in order.
            switch (subgeneratorType)
            {
                case CrossColumnGeneratorType.TYPE_AGE:
                    // Dividing by 365.25 rather than 365 averages in leap years.
                    return "(DateTime.Now - [Column0])/365.25";
                case CrossColumnGeneratorType.TYPE_CALCULATION:
                    return "[Column0].AddHours(x)";
                case CrossColumnGeneratorType.TYPE_GREATER_THAN:
                    return "[Column0] > x";
                case CrossColumnGeneratorType.TYPE_LESS_THAN:
                    return "[Column0] < x";
                case CrossColumnGeneratorType.TYPE_PERCENT:
                    return "([Column0] / [Column1]) * 100";
                case CrossColumnGeneratorType.TYPE_VOTE:
                    // Vote divides by 365, unlike age, and compares against 18.00.
                    return "((DateTime.Now - [Column0])/365) >= 18.00";
                default:
                    // Initials and unknown subtypes start with an empty expression.
                    return string.Empty;
            }
        }
    }
}
