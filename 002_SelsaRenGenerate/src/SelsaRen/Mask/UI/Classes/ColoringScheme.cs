#region Usings

using System.Drawing;
using SelsaRen.DataGenerator;

#endregion

namespace SelsaRen.Mask.UI.Classes
{
    /// <summary>
    /// Colors used to highlight T-SQL code
    /// </summary>
    static class ColoringScheme
    {
        /// <summary>
        /// Square brackets color
        /// </summary>
        public static Color Brackets
        {
            // This is a fixed color, the same in every theme.
            get { return Color.FromArgb(102, 128, 0); }
        }

        /// <summary>
        /// Brackets and semicolon color
        /// </summary>
        public static Color Specials
        {
            // This is a fixed color, the same in every theme.
            get { return Color.FromArgb(150, 0, 150); }
        }

        /// <summary>
        /// Default text color
        /// </summary>
        public static Color Default
        {
            get 
            {
                // Any theme whose name contains "Dark" (case-sensitive) gets white text.
                // GeneralOptions must already be set.
                if (GlobalOptions.Instance.GeneralOptions.Theme.Contains("Dark")) return Color.White;
                else
                    return Color.Black; 
            }
        }
    }
}
