using SelsaRen.DataGenerator.Generators;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators.WeightedRegexList
{
	/// <summary>
	/// Represents all the methods that WeightedRegexList generator should implement
	/// </summary>
	public interface IWeightedRegexListGenerator : IGenerator, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets whether to enable shuffled values while adding elements
        /// to list
        /// </summary>
        bool Shuffle { get; set; }

        /// <summary>
        /// Gets or sets seed value used in shuffle process
        /// </summary>
        int Seed { get; set; }

        /// <summary>
        /// Gets or sets whether to loop elements in List Generator until data generation
        /// has finished
        /// </summary>
        bool Loop { get; set; }

        /// <summary>
        /// Gets or sets list of item weights
        /// </summary>
        List<int> ValuesWeight { get; set; }

        /// <summary>
        /// Gets or sets path of csv file containing values
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Gets or sets index of column to use from csv file
        /// </summary>
        int ColumnIndex { get; set; }

        /// <summary>
        /// Add element and add its corresponding weight
        /// </summary>
        /// <param name="element">Regex pattern/item to be added</param>
        void AddElement(object element);

        /// <summary>
        /// Delete element at index and its corresponding weight
        /// </summary>
        /// <param name="idx">index of element to be deleted</param>
        void DelElement(int idx);

        /// <summary>
        /// Clear list of inputted values
        /// </summary>
        void ClearValues();

        /// <summary>
        /// Returns an iterator that iterates through imported values
        /// </summary>
        /// <returns>An iterator that iterates through imported values</returns>
        IEnumerator GetListData();

        /// <summary>
        /// Event handler for syntax checking event
        /// </summary>
        event EventHandler<RegexEventArgs> OnIncorrectSyntaxOccured;
    }
}
