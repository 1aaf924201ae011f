using System.Drawing;

namespace SelsaRen.Common.UI
{
    public enum Icons
    {
        Key,
        ManyRows,
        MathematicFormula,
        Timestamp,
        Yellow,
        red,
        alert
    }

    public enum BackColorType
    {
        None,
        Error
    }

    public static class IconsExtensions
    {
        /// <summary>
        /// The 16x16 image of an icon. The icon art is not part of the sources: each icon is a blank placeholder,
        /// on a light red ground for BackColorType.Error.
        /// </summary>
        public static Image Small(this Icons icon, BackColorType back = BackColorType.None)
        {
            var image = new Bitmap(16, 16);
            if (back == BackColorType.Error)
            {
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.MistyRose);
                }
            }
            return image;
        }
    }
}
