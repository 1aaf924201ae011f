using SelsaRen.DataGenerator.Objects;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators.Predefined
{
	/// <summary>
	/// Generator drawn from a fixed set of presets grouped by Areas. GenType tells whether a preset
	/// draws from a hardcoded source list, a RegExp or custom logic. The custom parameter accessors
	/// are documented for the custom kind; they pass parameters by name as plain objects, so type
	/// checks fall to the implementer. AreaName is named from the selected Area, so the two must
	/// agree. AreaNames, GetAreas, GetTypes and GetSortedTypes rank choices for a column in
	/// best-match order. GetAreas yields Areas.None when nothing matches, and deprecated presets
	/// stay out of those searches.
	/// </summary>
	public interface IPredefinedGenerator : IGenerator, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets/sets whether data should be shuffled
		/// </summary>
		bool Shuffle { get; set; }

		/// <summary>
		/// Gets/sets if the data should be looped
		/// </summary>
		bool Loop { get; set; }

		/// <summary>
		/// Predefined generator area
		/// </summary>
		Areas Area { get; set; }

		/// <summary>
		/// Gets or sets string representation of generator value
		/// </summary>
		string Type { get; set; }

		/// <summary>
		/// Gets or sets generator type (source, regEx or custom)
		/// </summary>
		GeneratorType GenType { get; set; }
        
        /// <summary>
        /// Sets parameter for custom predefined generator
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="value"></param>
        void SetCustomParameter(string paramName, object value);
        /// <summary>
        /// Gets parameter for custom predefined generator
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        object GetCustomParameter(string paramName);

        /// <summary>
        /// Predefined generator's maximum column length
        /// </summary>
        int PredefinedColumnLength { get; set; }

        /// <summary>
        /// Indicates if the selected generator is deprecated and was maintained
        /// for backwards compatibility only. Deprecated generators will not be
        /// included in any existing search algorithms which are based only on
        /// predefined type, area or column mapping.
        /// </summary>
        bool IsDeprecated { get; set; }

		/// <summary>
		/// Gets or sets area named based on selected area
		/// </summary>
		string AreaName { get; set; }

		/// <summary>
		/// Gets array of generator area names sorted in best-match order for a column
		/// </summary>
		/// <param name="column">Database column with all set properties</param>
		/// <returns>An array of generator area names sorted in best-match order</returns>
		object[] AreaNames(Column column);

		/// <summary>
		/// Gets array of generator area based on passed column properties that can be used
		/// as best match generators
		/// </summary>
		/// <param name="selectedColumn">Database column with all set properties</param>
		/// <remarks>
		/// If none of properties in column match any specific generator,
		/// GeneratorArea.None would be returned
		/// </remarks>
		/// <returns>An array of generator area</returns>
		Areas[] GetAreas(Column selectedColumn);

		/// <summary>
		/// Gets the precision of the largest bigint column in the selected table.
		/// </summary>
		/// <returns>Precision of the largest bigint column</returns>
		int GetPrecision(Column column);

		/// <summary>
		/// Gets array of generator types sorted in best-match order for a column
		/// </summary>
		/// <param name="area">Type of predefined generator area</param>
		/// <param name="selectedColumn">Database column with all set properties</param>
		/// <returns>An array of generator types sorted in best-match order</returns>
		string[] GetTypes(Areas area, Column selectedColumn);

		/// <summary>
		/// Gets sorted types based on selected column
		/// </summary>
		/// <param name="column">Database column with all set properties</param>
		/// <returns>List of sorted type names based on selected column</returns>
		List<string> GetSortedTypes(Column column);
    }
}
