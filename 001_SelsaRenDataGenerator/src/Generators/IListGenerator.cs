using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SelsaRen.DataGenerator.Generators
{
    /// <summary>
    /// Represents all the methods that List generator should implement
    /// </summary>
    public interface IListGenerator : IGenerator, INotifyPropertyChanged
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
		List<double> ValuesWeight { get; set; }
		/// <summary>
		/// Each entry holds a list of string values, a list of int values and one int.
		/// XmlSerializer cannot write System.Tuple, which has no parameterless constructor, so the
		/// List&lt;List&lt;string&gt;&gt; and List&lt;List&lt;int&gt;&gt; members below take those
		/// same shapes for serialization.
		/// </summary>
		List<System.Tuple<List<string>, List<int>, int>> NestedValues { get; set; }
		/// <summary>
		/// Gets or sets default weight value
		/// </summary>
		double DefaultWeight { get; set; }

		/// <summary>
		/// Gets or sets path of csv file containing values
		/// </summary>
		string FilePath { get; set; }
		/// <summary>
		/// Gets or sets path of csv file containing values for nested ranges
		/// </summary>
		[XmlIgnore] Dictionary<int, string> NestedFilePath { get; set; }
		/// <summary>
		/// Gets or sets index of column to use from csv file
		/// </summary>
		int NestedColumnIndex { get; set; }
		/// <summary>
		/// Gets or sets character that is used as delimiter in csv file
		/// </summary>
		char NestedDelimiter { get; set; }

		/// <summary>
		/// Gets or sets index of column to use in csv file
		/// </summary>
		int ColumnIndex { get; set; }

		/// <summary>
		/// Serializable string values
		/// </summary>
		List<List<string>> SerializableValues { get; set; }

		/// <summary>
		/// Serializabe version of nested weights
		/// </summary>
		List<List<int>> SerializableNestedWeight { get; set; }


		/// <summary>
		/// Serializabe version of item weights
		/// </summary>
		List<int> SerializableItemWeight { get; set; }
		/// <summary>
		/// XmlIgnore here does not carry over to implementing properties, since attributes on
		/// interface members are not inherited. Implementers must repeat it to keep this list out
		/// of XML; the same holds for NestedFilePath, whose Dictionary type XmlSerializer cannot
		/// write.
		/// </summary>
		[XmlIgnore] List<int> SerializableWeights { get; set; }

		/// <summary>
		/// Serializabe version of nested filepaths
		/// </summary>
		List<string> SerializableNestedFilepaths { get; set; }

		/// <summary>
		/// Add element and add its corresponding weight
		/// </summary>
		/// <param name="element"></param>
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
	}
}
