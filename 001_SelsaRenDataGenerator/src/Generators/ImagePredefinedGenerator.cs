/*
 * Converts a predefined item written as hexadecimal text, with or without a leading "0x", into a
 * byte array and loads those bytes as a Bitmap. A digit pair that cannot be parsed logs a message
 * and yields null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Predefined generator for image
    /// </summary>
    [Serializable]
    public class ImagePredefinedGenerator : Predefined.BasePredefinedGenerator<Image>
    {
        /// <summary>
        /// A string to type convertor
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override Image GetValue(string item)
        {
            List<byte> list = new List<byte>();

            if (item.StartsWith("0x"))
                item = item.Substring(2);

            // Bytes are read two hex digits at a time, so "0x0AFF" gives 10 and 255. An odd digit
            // count makes the last Substring throw, which is caught and turns the whole item into
            // null.
            for (int i = 0; i < item.Length; i += 2)
            {
                try
                {
                    list.Add(byte.Parse(item.Substring(i, 2), System.Globalization.NumberStyles.HexNumber));
                }
                catch
                {
                    SelsaRen.DataGenerator.Logging.Log.d(string.Format("Error parsing to \"Image(byte array)\" from source"), SelsaRen.DataGenerator.Logging.LogLevel.Info);
                    return null;
                }
            }

            // The Bitmap constructor is outside the try, so bytes that do not form a readable
            // image throw out of this method.
            return new Bitmap(new MemoryStream(list.ToArray()));
        }
    }
}
