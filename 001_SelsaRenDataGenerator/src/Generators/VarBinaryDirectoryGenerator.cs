/*
 * Hands back the byte array it receives from the base directory generator, unchanged, as the
 * column's generated value.
 */
using SelsaRen.DataGenerator.Objects;
using System;


namespace SelsaRen.DataGenerator.Generators
{
    [Serializable]
    public class VarBinaryDirectoryGenerator : BaseDirectoryGenerator
    {
        #region public Methods

        public override object GetGeneratedObject(byte[] data)
        {
            return data;
        }

        #endregion
    }
}
