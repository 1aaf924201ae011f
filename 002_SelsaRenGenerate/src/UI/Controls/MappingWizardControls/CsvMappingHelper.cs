/*
 * Reports whether a CSV delimiter edit counts as a change: a default ('\0') new delimiter never
 * does, and any other differing character does.
 */
using System;
using System.Windows.Forms;

namespace SelsaRen.Generate.UI.Controls.MappingWizardControls
{
    internal class CsvMappingHelper
    {
        public static bool IsDelimiterChanged(char oldDelimeter, char newDelimiter)
        {
            return newDelimiter.Equals(default(char)) ? false : (oldDelimeter != newDelimiter);
        }
    }
}
