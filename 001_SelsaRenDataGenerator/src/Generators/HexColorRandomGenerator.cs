/*
 * Generates random colors as "#RRGGBB" strings. When Unique is set, it redraws while the inherited
 * check set already holds the color, then adds each accepted color to that set.
 */
using System;
using System.Text;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class HexColorRandomGenerator : BaseCachedRandomGenerator<string>
    {
        protected override int FillValuesLocal(string[] values, int cnt)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cnt; i++)
            {
                string currentColor = null;
                do
                { 
                    // One builder is reused across all attempts, so it is cleared before each new
                    // color is built.
                    sb.Clear();
                    sb.Append("#");
                    // X2 formats each draw as two uppercase hex digits, so draws of 10, 255 and 0
                    // become "#0AFF00".
                    sb.Append(randomGenerator.Next(256).ToString("X2"));
                    sb.Append(randomGenerator.Next(256).ToString("X2"));
                    sb.Append(randomGenerator.Next(256).ToString("X2"));
                    currentColor = sb.ToString();
                }
                while (Unique && check.Contains(currentColor));
                values[i] = currentColor;
                // The color is added only when Unique is set, so without it the set is neither
                // consulted nor grown.
                if (Unique)
                {
                    check.Add(currentColor);
                }
            }
            return cnt;
        }
    }
}
