/*
 * Builds the list of column names that a cross-column generator on the selected column may
 * reference. ReferencedColumns reads the shared GenerateCommon singleton's Table and
 * SelectedColumn, then walks the table generator's columns. It keeps each column that is not the
 * selected one, passes IsCompatibleOrConvertible and is not filled by a ForeignKeyGenerator. The
 * compatibility test depends on the cross-column subtype and on both columns' native type classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.ViewModel.Common;
using SelsaRen.Common.Scripting;

namespace SelsaRen.Generate.UI.Controls
{
    public class CrossColumnDataSources
    {
        /// <summary>
        /// Method for binding the data source of associated combobox.
        /// </summary>
        /// <returns>Collection of the associated column from the database.</returns>
        public static List<string> ReferencedColumns
        {
            get
            {
                List<string> referencedCollumns = new List<string>();                 
                Table table = GenerateCommon.Instance.Table;                
                Column currentColumn = GenerateCommon.Instance.SelectedColumn;
                // With no selected column, the binding gets an empty list.
                if (currentColumn == null) return referencedCollumns;
                // The selected column's generator must be a CrossColumnGenerator; any other
                // generator makes this cast throw.
                CrossColumnGenerator crossColumnGenerator = (CrossColumnGenerator)currentColumn.Generator;
                foreach (Column column in table.Generator.Columns)
                {
                    // Columns are matched by their ToString text, so the selected column is never
                    // offered as its own source.
                    if (!column.ToString().Equals(currentColumn.ToString())
                        && IsCompatibleOrConvertible(currentColumn, column)
                        && !(column.Generator is ForeignKeyGenerator))
                    {
                        referencedCollumns.Add(column.ToString());
                    }
                }
                return referencedCollumns;
            }
        }
        /// <summary>
        /// Used only as a filter: it returns true when the candidate column may feed the current
        /// column's subtype.
        /// </summary>
        static Func<Column, Column, bool> IsCompatibleOrConvertible = (currentColumn, column) =>
        {
            switch (((CrossColumnGenerator)currentColumn.Generator).GeneratorSubType)
            {
                case CrossColumnGeneratorType.TYPE_AGE:
                case CrossColumnGeneratorType.TYPE_VOTE:
                    return column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.DateTime;
                case CrossColumnGeneratorType.TYPE_INITIALS:
                case CrossColumnGeneratorType.TYPE_GREATER_THAN:
                case CrossColumnGeneratorType.TYPE_LESS_THAN:
                    return true;
                case CrossColumnGeneratorType.TYPE_PERCENT:
                    return column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.Int;
                case CrossColumnGeneratorType.TYPE_CALCULATION:
                    // Calculation rules depend on the current (target) column's own type class.
                    if (currentColumn.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.String 
                        || currentColumn.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.Special)
                    {
                        // Because && binds tighter than ||, the "[bit]" exclusion applies only to
                        // Int candidates; string, special and DateTime candidates pass
                        // unconditionally.
                        return column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.DateTime
                            || column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.String
                            || column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.Special
                            || column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.Int && column.BaseColumn.TypeStatement != "[bit]";                        
                    }
                    else if (currentColumn.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.DateTime)
                    {
                        return column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.DateTime
                            || column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.String
                            || column.BaseColumn.ClassOfThisNativeType == ClassOfNativeType.Special;
                    }
                    // Any other target class needs an exact class match, e.g. an Int target
                    // accepts only Int candidates.
                    return column.BaseColumn.ClassOfThisNativeType.Equals(currentColumn.BaseColumn.ClassOfThisNativeType);
                default:
                    // Unknown subtypes offer no candidates.
                    return false;
            }
        };
    }
}
