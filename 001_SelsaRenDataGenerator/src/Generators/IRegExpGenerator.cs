using System;
using System.Collections;
using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Interface for generator that is used for Regular Expression based generation
	/// </summary>
	public interface IRegExpGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Property for getting and setting Regular Expression that should be used for data generation
		/// </summary>
		string RegExp { get; set; }

		/// <summary>
		/// Gets or sets text of regular expression value that would be used in data
		/// generation if counter suffix were used (if we would remove four last characters
		/// from property).
		/// </summary>
		string RegexText { get; set; }

		/// <summary>
		/// Gets or sets whether to loop in regular expression until data generation
		/// has finished (in cases when regular expression is containing counter and
		/// data limit values are reached in RowCounter element)
		/// </summary>
		bool Loop { get; set; }

		/// <summary>
		/// Gets or sets initial counter value used in RowCounter element
		/// </summary>
		string CounterValue { get; set; }

		/// <summary>
		/// Gets or sets suffix value used in RowCounter element
		/// </summary>
		SuffixCounter CounterType { get; set; }

		/// <summary>
		/// Gets or sets counter data based on counter settings, used with sequential type of counter.
		/// </summary>
		CounterData CounterData { get; set; }

        /// <summary>
        /// Gets or sets maximum count of generated characters
        /// </summary>
        int ColumnLength { get; set; }

        /// <summary>
        /// Returns an enumerator like GetGeneratedData, but takes the counter state as an argument
        /// instead of reading the CounterData property, so a caller can pass its own state. The
        /// CounterData property is documented for the sequential counter types, the SequenceOf
        /// members of SuffixCounter.
        /// </summary>
        IEnumerator GetGeneratedSequentialData(CounterData counterData, int count);

		/// <summary>
		/// Event handler for syntax checking event
		/// </summary>
		event EventHandler<RegexEventArgs> OnIncorrectSyntaxOccured;
	}
}
