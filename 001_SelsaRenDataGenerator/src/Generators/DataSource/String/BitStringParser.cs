/*
 * Turns one delimited string into an array of booleans. Each element is trimmed and read first as
 * an integer, where any non-zero value is true, and otherwise as "true"/"false" text. Elements
 * that cannot be read are logged and left out, so the array can be shorter than the number of
 * elements.
 */
using System;
using SelsaRen.DataGenerator.Logging;
using System.Collections.Generic;
using System.Globalization;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class BitStringParser
    {
        public static bool[] ParseString(string data)
        {
            // data must not be null. Empty elements are kept by this split and are later skipped
            // as unparsable.
            string[] bitStringElements = data.Split(new char[1] { StaticValues.stringSourceDelimeter });
            List<bool> bitArrayElements = new List<bool>();
            foreach (string bitStringElement in bitStringElements)
            {
                string trimmedBitStringElement = bitStringElement.Trim();
                try
                {
                    int covertedInt = 0;
                    bool bitElement;
                    // For example, "2" gives true and "0" gives false, while "True " becomes
                    // "True" after trimming and reads as true.
                    if (Int32.TryParse(trimmedBitStringElement, NumberStyles.Integer, CultureInfo.InvariantCulture, out covertedInt))
                    {
                        bitElement = Convert.ToBoolean(covertedInt, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        bitElement = Convert.ToBoolean(trimmedBitStringElement, CultureInfo.InvariantCulture);
                    }
                    bitArrayElements.Add(bitElement);
                    
                }
                catch
                {
                    // The failed element is dropped, so later values move up one place and the
                    // positions no longer line up with the input.
                    Log.d(string.Format("Error parsing to \"bool\" from \"{0}\"", trimmedBitStringElement), LogLevel.Info, null);
                    
                }
            }
            
            

            return bitArrayElements.ToArray();
        }
    }
}
