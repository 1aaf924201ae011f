using System.ComponentModel;

namespace SelsaRen.DataGenerator.Generators
{
	/// <summary>
	/// Interface for directory generators
	/// </summary>
	public interface IDirectoryGenerator : IGenerator, INotifyPropertyChanged
	{
        /// <summary>
        /// Gets or sets the directory path where files are located.
        /// </summary>
        string DirectoryPath { get; set; }

        /// <summary>
        /// Gets or sets a pattern used for file search operation
        /// </summary>
        string FilePattern { get; set; }

        /// <summary>
        /// Gets or sets whether to get include filepaths from all subfolders
        /// </summary>
        bool IncludeSubfolder { get; set; }

        /// <summary>
        /// Gets or sets whether to loop data in directory until data generation
        /// has finished
        /// </summary>
        bool Loop { get; set; }
    }
}
