/*
 * Supplies generated values from a text file, one source string per line of the file named by
 * FileName. FillSrcValues loads the lines, passes them through the base class's ProcessShuffle and
 * stores the result in srcValues. Subclasses override GetValue to turn each string into the column
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelsaRen.DataGenerator.Generators.DataSource;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.Generators
{
    public abstract class BaseTextFileGenerator<T> : BaseDataSourceGenerator<T, String>, ITextFileGenerator
    {
        #region IFileGenerator implementation

        protected String fileName;

        public String FileName
        {
            get { return fileName; }
            set
            {
                // Listeners are notified only when the path actually changes.
                if (fileName != value)
                {
                    fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        internal String[] GetTextFileData()
        {
            var lines = new List<String>();
            // The whole file is read at once, and blank lines are kept as empty strings.
            lines.AddRange(File.ReadAllLines(fileName));
            return ProcessShuffle(lines);
        }

        protected override void FillSrcValues()
        {
            srcValues = GetTextFileData();
        }

        #endregion
        
        #region IGenerator

        public override void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique)
        {
            base.SetValuesFromParent(generator, table, isNullable, isDbUnique);
            // Loop is copied only for columns that are not unique in the database, while Shuffle
            // is copied in every case. Both are set by property name, so the target type must
            // expose settable Loop and Shuffle properties.
            if (!isDbUnique)
            {
                generator.GetType().GetProperty("Loop").SetValue(generator, table.Loop);
            }

            generator.GetType().GetProperty("Shuffle").SetValue(generator, table.Shuffle);
        }

        public override String ToString()
        {
            return "TextFile generator";
        }
        #endregion
    }
}
