/*
 * Uses each line of the text file as a string value exactly as read.
 */
using System;

namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class VarCharTextFileGenerator : BaseTextFileGenerator<String>
    {
        #region IGenerator

        protected override String GetValue(String item)
        {
            // Unlike the numeric generators, no trimming is done.
            return item;
        }
        #endregion
    }
}
