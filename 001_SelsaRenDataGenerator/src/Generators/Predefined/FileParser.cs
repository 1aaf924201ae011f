/*
 * Splits text on "\r\n" only; empty entries are kept, and null or empty input gives null.
 */
using System;

namespace SelsaRen.DataGenerator.Generators.Predefined
{
	internal class FileParser
	{
		public static string[] ParseFile(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				return null;
			}
			string[] separators = new string[] { "\r\n" };
			// The argument is split as text, not opened. A bare "\n" does not split, and a
			// trailing "\r\n" leaves an empty last entry.
			return filename.Split(separators, StringSplitOptions.None);
		}
	}
}
