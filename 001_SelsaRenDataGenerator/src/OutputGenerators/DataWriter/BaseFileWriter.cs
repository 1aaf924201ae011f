/*
 * Extends the row-counting writer base with the target file name, set once by the constructor, and
 * a settable user confirmation value.
 */
using SelsaRen.DataGenerator.Options;
using System.Diagnostics.CodeAnalysis;

namespace SelsaRen.DataGenerator.OutputGenerators.DataWriter
{
	public abstract class BaseFileWriter : BaseDataWriter
	{
		#region Publics

		#region Properties
		public string FileName { get; set; }

		public UserConfirmation FileDeletionConfirmation { get; set; }
		#endregion

		#endregion

		#region Constructors
		protected
			BaseFileWriter([NotNull] string fileName)
		{
			FileName = fileName;
        }
		#endregion
	}
}
