/*
 * Base for data writers that counts rows: WriteNextRow and WriteNextBlankRow only add one to
 * RowsWritten, so subclasses write their output first and then call them; AppendNextRow and
 * FlushBuffer do nothing here.
 */
using System.Diagnostics.CodeAnalysis;
using SelsaRen.DataGenerator.Objects;
using SelsaRen.DataGenerator.Generators;

namespace SelsaRen.DataGenerator.OutputGenerators.DataWriter
{
	public abstract class BaseDataWriter : IDataWriter
	{
		#region Publics

		#region Properties
		public int 
			RowsWritten { get; protected set; }

        public string
            DateFormat { get; set; }
		#endregion
		#endregion

        public int 
			ReduceSingleRow()
		{
			// Returns the count as it was before the decrement.
			return RowsWritten--;
		}

		public virtual void 
			WriteNextRow([NotNull]object[] row)
		{
			RowsWritten++;
		}

		public virtual void
			WriteNextBlankRow()
		{
			RowsWritten++;
        }

		public virtual string 
			AppendNextRow([NotNull]object[] row)
        {
            return string.Empty;
        }

		public virtual void 
			FlushBuffer()
		{
			// do nothing
		}
	}
}
