/*
 * Splits the text on StaticValues.stringSourceDelimeter and strips only carriage returns and
 * newlines from both ends of each piece, keeping spaces. Every piece is kept, empty ones included,
 * so the result has one entry per piece.
 */
using System.Collections.Generic;

namespace SelsaRen.DataGenerator.Generators.DataSource.String
{
    public static class VarCharStringParser
    {
        /// <summary>
        /// Parse data from string array to array of strings
        /// </summary>
        public static string[] ParseString(string data)
        {
            string[] splitData = data.Split(StaticValues.stringSourceDelimeter);

            List<string> returnedData = new List<string>();
            foreach (var s in splitData)
            {
                string item = s.Trim(new [] { '\r', '\n' });
                returnedData.Add(item);
            }
            return returnedData.ToArray();
        }
    }
}
