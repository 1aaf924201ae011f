using SelsaRen.DataGenerator.CustomTypes;
using SelsaRen.DataGenerator.Objects;
using System;
using System.Collections;
using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Represents all the methods that all the generator types should implement
	/// </summary>
	public interface IGenerator : INotifyPropertyChanged
	{
		/// <summary>
		/// This method retrieves data for current generator. In case of Regex or predefined
		/// generator, random sentence would be generated. In case of CSV, Table or Query generator,
		/// values from these sources are just returned in random order
		/// </summary>
		/// <returns>A collection with generated values</returns>
		IEnumerator GetGeneratedData(int i = -1);

		/// <summary>
		/// Unlike previous method, this method will skip null values in generated data and will not
		/// have null at output.
		/// </summary>
		/// <returns>An enumerator to enumerate generated data without nulls</returns>
		/// <remarks>This method is used for attributes</remarks>
		IEnumerator GetGeneratedDataWithoutNulls();

		/// <summary>
		/// Sets values to generator based on passed parameters
		/// </summary>
		/// <param name="generator">Represents generator with all properties previously set</param>
		/// <param name="table">Represents selected table on which generation would be performed</param>
		/// <param name="isNullable">Whether selected database column allows NULL values</param>
		/// <param name="isDbUnique">Whether selected database column should have unique values</param>
		void SetValuesFromParent(IGenerator generator, Table table, bool isNullable, bool isDbUnique);

		/// <summary>
		/// Gets or sets count of generated values
		/// </summary>
		/// <remarks>
		/// On TextFileGenerator , it represents LineCount property
		/// </remarks>
		int Count { get; set; }

		/// <summary>
		/// Gets or sets whether to have null values in generated data
		/// </summary>
		bool NullsEnabled { get; set; }

		/// <summary>
		/// Gets or sets whether to have unique values in generated data
		/// </summary>
		bool DbUnique { get; set; }

		/// <summary>
		/// Gets or sets whether generator should generate only unique values
		/// </summary>
		bool Unique { get; set; }

		/// <summary>
		/// Gets or sets percentage count of null values that should be located in generated data
		/// </summary>
		int Nulls { get; set; }

		/// <summary>
		/// Gets or sets whether null values are enabled based on database settings
		/// </summary>
		bool DbNullsEnabled { get; set; }

		/// <summary>
		/// Gets or sets whether time component should be included in random values
		/// when using random generator (like in TreeStructure generator)
		/// </summary>
		bool RandomizeByTimeStamp { get; set; }

		/// <summary>
		/// Gets or sets seed value for generator
		/// </summary>
		int Seed { get; set; }

		/// <summary>
		/// Gets or sets actual count of generated values that generator will
		/// generate in single row of generated data
		/// </summary>
		int ActualCount { get; set; }

		/// <summary>
		/// Gets or sets selected column
		/// </summary>
		Column SelectedColumn { get; set; }

		/// <summary>
		/// Raises when property of generator is changed
		/// </summary>
		/// <param name="propertyName">Name of property that has been changed</param>
		void RaisePropertyChanged(string propertyName);

		/// <summary>
		/// Saves generator as user defined generator
		/// </summary>
		/// <param name="name">New name for a generator</param>
		/// <param name="type">Type of generator that is being saved</param>
		/// <param name="share">Indicates whether generator should be shared with community</param>
		/// <param name="shareDestinations">Indicates where the generators should be shared/published to</param>
		void SaveAsUserDefined(string name, string type, bool share, System.Collections.Generic.List<string> shareDestinations);

		/// <summary>
		/// Executes necessary action before data generation
		/// </summary>
		void RunBeforeGeneration(IConnection connection);

		/// <summary>
		/// Executes necessary action after data generation
		/// </summary>
		void RunAfterGeneration();

		/// <summary>
		/// Event triggered during generation to monitor progress
		/// </summary>
		event EventHandler<GenerationEventArgs> OnGeneration;
	}
}
