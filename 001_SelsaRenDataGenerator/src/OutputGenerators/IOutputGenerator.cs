using SelsaRen.DataGenerator.Generators;
using SelsaRen.DataGenerator.OutputGenerators.DataWriter;
using static SelsaRen.DataGenerator.DataGeneratorProject;
using System;

namespace SelsaRen.DataGenerator.OutputGenerators
{
	/// <summary>
	/// Defines interface for classes that output generated data.
	/// </summary>
	public interface IOutputGenerator
	{
		/// <summary>
		/// Sets or gets OutputProgressEventHandler which is used for notifying when progress state has been changed.
		/// </summary>
		EventHandler<OutputProgressEventArgs> ProgresssListener { get; set; }
		/// <summary>
		/// When implemented, it should return Generator object for specified i-th row.
		/// Used to get Generator for preview out of full data.
		/// </summary>
		/// <param name="i">If less than or equal to 0 returns generator for the first column otherwise returns i-th</param>
		IGenerator GetGenerator(int i);
		/// <summary>
		/// Exposes the IDataWriter used for output, so callers can read RowsWritten or flush it.
		/// </summary>
		IDataWriter GetDataWriter();

		/// <summary>
		/// Generates output using IGenerators provided via output generator's constructor
		/// </summary>
		/// <param name="projectSettings">Object holding name/value pairs with project settings</param>
		void GenerateOutput(DataGeneratorProjectSettings projectSettings);
		/// <summary>
		/// Same as the overload above, but no DataGeneratorProjectSettings are passed, so no
		/// project name/value settings reach generation through this call.
		/// </summary>
		void GenerateOutput();
	}
}
