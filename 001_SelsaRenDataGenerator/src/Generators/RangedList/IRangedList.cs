using System.Collections.Generic;
using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators.RangedList
{
	/// <summary>
	/// Interface for RangedList generator
	/// </summary>
	public interface IRangedList : IGenerator, INotifyPropertyChanged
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
		/// Add element and add its corresponding weight
		/// </summary>
		/// <param name="element1">start of range</param>
		/// <param name="element2">end of range</param>
		void AddElement(object element1, object element2);

		/// <summary>
		/// Gets or sets list of item weights
		/// </summary>
		List<int> ValuesWeight { get; set; }

		/// <summary>
		/// Gets or sets list of values from
		/// </summary>
		List<string> ValuesFrom { get; set; }

		/// <summary>
		/// Gets or sets list of values to
		/// </summary>
		List<string> ValuesTo { get; set; }
        
		/// <summary>
		/// Delete element at index and its corresponding weight
		/// </summary>
		/// <param name="idx">index of element to be deleted</param>
		void DelElement(int idx);

		/// <summary> 
		/// Clear list of inputted values
		/// </summary>
		void ClearValues();
	}
}
