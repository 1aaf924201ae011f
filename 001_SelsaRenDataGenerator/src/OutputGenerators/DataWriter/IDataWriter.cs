namespace SelsaRen.DataGenerator.OutputGenerators.DataWriter
{
    /// <summary>
    /// Method definition that will get called when one column value generation has failed.
    /// If CommandType is "Exp" and value failed validation check null value will be run again
    /// and result checked and delegate may or may not be called.
    /// </summary>
    /// <returns>Return true to skip processing this and onward rows.
    /// If user returns false, generator at index 0 will get disposed and GetGenerator()
    /// method may be used to obtain next generator</returns>
    public delegate bool UserConfirmation();

	/// <summary>
	/// Defines methods for writing data rows in different formats.
	/// </summary>	
	public interface IDataWriter
	{
		int RowsWritten { get; }
		
		string DateFormat { get; set; }
		
		/// <summary>
		/// One array per output row, one element per column value.
		/// </summary>
		void WriteNextRow(object[] row);

		void WriteNextBlankRow();
		
		int ReduceSingleRow();

		/// <summary>
		/// Rows can sit in a buffer; call after the last row so none are left unwritten.
		/// </summary>
		void FlushBuffer();
	}
}
