/*
 * Declares what a product's project factory supplies: its project file extension and type name,
 * its data source names, its recent files, and the ways to create a new Project, create one from
 * an existing or last-saved file, or open one from a file.
 */
using System.Collections;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI;

namespace SelsaRen.Common.BusinessLogic
{
    /// <summary>
    /// Creates and opens a product's projects
    /// </summary>
    public interface IProjectFactory2
    {
        AxProjectActions.IProjectAccessorFactory ProjectAccessorFactory { get; set; }

        ArrayList RecentFiles { get; set; }

        bool CanCreateProjectFromLastSaved { get; }

        string DefaultProjectName { get; }

        string FileExtension { get; }

        string FileTypeName { get; }

        string DatasourceName1 { get; }

        string DatasourceName2 { get; }

        bool HasTwoDataSources { get; }

        RecentFileList RecentProjects { get; }

        Project CreateNewProject();

        Project CreateNewProject(string existingFile);

        Project CreateNewProjectFromLastSaved();

        Project OpenProjectFromFile(string fileName);
    }
}
