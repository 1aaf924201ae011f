/*
 * Generates random PNG images, each filled with one random color, and returns them as data URI
 * strings that carry the base64-encoded file. The size is either the fixed ImageWidth by
 * ImageHeight or, when VariableSize is set, drawn per image from the min/max ranges. When Unique
 * is set, each width, height and color triple is kept in checkColor and redrawn until it is
 * unseen. That set is only created in Reset, so Reset has to run before values are filled with
 * Unique on.
 */
using SelsaRen.DataGenerator.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class Base64ImageUrlRandomGenerator : BaseCachedRandomGenerator<string>
    {
        public int ImageWidth
        {
            get { return imageWidth; }
            set
            {
                if (imageWidth != value)
                {
                    imageWidth = value;
                    RaisePropertyChanged("ImageWidth");
                }
            }
        }

        public int ImageHeight
        {
            get { return imageHeight; }
            set
            {
                if (imageHeight != value)
                {
                    imageHeight = value;
                    RaisePropertyChanged("ImageHeight");
                }
            }
        }

        /// <summary>
        /// When true, ImageWidth and ImageHeight are ignored, and each image takes its width and
        /// height from the Min/Max properties instead.
        /// </summary>
        public bool VariableSize
        {
            get { return variableSize; }
            set
            {
                if (variableSize != value)
                {
                    variableSize = value;
                    RaisePropertyChanged("VariableSize");
                }
            }
        }

        public int MinImageWidth
        {
            get { return minImageWidth; }
            set
            {
                if (minImageWidth != value)
                {
                    minImageWidth = value;
                    RaisePropertyChanged("MinImageWidth");
                }
            }
        }

        public int MaxImageWidth
        {
            get { return maxImageWidth; }
            set
            {
                if (maxImageWidth != value)
                {
                    maxImageWidth = value;
                    RaisePropertyChanged("MaxImageWidth");
                }
            }
        }

        public int MinImageHeight
        {
            get { return minImageHeight; }
            set
            {
                if (minImageHeight != value)
                {
                    minImageHeight = value;
                    RaisePropertyChanged("MinImageHeight");
                }
            }
        }

        public int MaxImageHeight
        {
            get { return maxImageHeight; }
            set
            {
                if (maxImageHeight != value)
                {
                    maxImageHeight = value;
                    RaisePropertyChanged("MaxImageHeight");
                }
            }
        }

        private int imageWidth = 100;
        private int imageHeight = 100;
        private int maxImageWidth = 1024;
        private int minImageWidth = 1;
        private int maxImageHeight = 1024;
        private int minImageHeight = 1;

        private bool variableSize = false;
        /// <summary>
        /// Holds the width, height and color triples already emitted; it is read and extended only
        /// when Unique is set.
        /// </summary>
        private HashSet<Tuple<int, int, Color>> checkColor;
        

        protected override int FillValuesLocal(string[] values, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                int currentWidth = imageWidth, currentHeight = imageHeight;
                Color c;
                Tuple<int, int, Color> tempTuple = null;
                do
                {
                    if (variableSize)
                    {
                        // The size is redrawn on every retry, so a repeated triple can be escaped
                        // by a new size as well as by a new color.
                        currentWidth = randomGenerator.Next(minImageWidth, maxImageWidth);
                        currentHeight = randomGenerator.Next(minImageHeight, maxImageHeight);
                    }
                    // Each channel is reduced modulo 256 to 0..255, and FromArgb with three values
                    // gives a fully opaque color.
                    c = System.Drawing.Color.FromArgb(randomGenerator.Next() % 256, randomGenerator.Next() % 256, randomGenerator.Next() % 256);
                    tempTuple = new Tuple<int, int, Color>(currentWidth, currentHeight, c);
                }
                while (Unique && checkColor.Contains(tempTuple));

                // Each pixel takes four bytes, matching the 32-bit format below, so a 100 by 100
                // image needs 40,000 bytes.
                int length = currentWidth * currentHeight * 4;
                byte[] pixel = new byte[length];

                // Bytes go in blue, green, red order, which is the in-memory layout of
                // Format32bppRgb; the fourth byte of each pixel stays zero because that format
                // does not use it.
                for (int j = 0; j < length; j += 4)
                {
                    pixel[j] = c.B;
                    pixel[j + 1] = c.G;
                    pixel[j + 2] = c.R;
                }

                StringBuilder tempStr = new StringBuilder();
                tempStr.Append("data:image/png;base64,");
                var bitmap = new Bitmap(currentWidth, currentHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                // The locked buffer is filled by one Marshal.Copy of the whole array, which treats
                // the rows as packed back to back at width times four bytes.
                var data = bitmap.LockBits(new Rectangle(0, 0, currentWidth, currentHeight), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                var scan = data.Scan0;

                Marshal.Copy(pixel, 0, scan, length);
                // Unlocking writes the copied pixels back into the bitmap, and it has to happen
                // before Save.
                bitmap.UnlockBits(data);

                using (MemoryStream memStream = new MemoryStream())
                {
                    bitmap.Save(memStream, ImageFormat.Png);
                    tempStr.Append(Convert.ToBase64String(memStream.ToArray()));
                }
                bitmap.Dispose();
                values[i] = tempStr.ToString();

                // The triple is recorded after the value is stored, so later iterations and later
                // calls retry on it.
                if (Unique)
                {
                    checkColor.Add(tempTuple);
                }
            }
            // Every requested slot is filled, so the count asked for is always returned.
            return cnt;
        }

        /// <summary>
        /// Clears the uniqueness history by replacing checkColor after the base reset.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            checkColor = new HashSet<Tuple<int, int, Color>>();
        }
    }
}
