/*
 * Turns a column's warning into a small header icon, and passes a column's generator name to the
 * main form's grid so it can update that generator cell.
 */
using SelsaRen.Common.UI;
using SelsaRen.DataGenerator.Logging;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.Generate.UI.Forms;
using SelsaRen.Generate.ViewModel;
using SelsaRen.Generate.ViewModel.Common;
using System.Drawing;


namespace SelsaRen.Generate.Core.GeneratingData
{
    class UIHelper
    {
        public static Image SetHeaderImage(Column column)
        {
            // A column with no warning gets no header image, which also keeps GetImage from
            // reading Level on null.
            if (column.Warning == null)
                return null;

            return GetImage(column);
        }

        private static Image GetImage(Column column)
        {
            switch (column.Warning.Level)
            { 
                case LogLevel.Warning:
                    return IconsExtensions.Small(Icons.Yellow, BackColorType.None);
                case LogLevel.Error:
                    return IconsExtensions.Small(Icons.red, BackColorType.None);
                case LogLevel.Info:
                    return IconsExtensions.Small(Icons.alert, BackColorType.None);                
                // Levels other than Warning, Error and Info yield no icon.
                default:
                    return null;
            }
        }

        internal static void UpdateTreeview(Column m_column)
        {
            MainForm.Instance.Grid.UpdateGeneratorCell(FormatMainForm.GetGeneratorName(m_column));
        }
    }

}
