/*
 * Creates the GenerateProject instances the application works with: blank ones through New(), or
 * ones loaded from a file path. The two loading methods follow the same path: check the path, load
 * with the project's HandleException flag cleared, turn a false result or any thrown exception
 * into an ApplicationException, and restore the flag in finally. The rest of the class supplies
 * fixed project metadata: file extension, default name and labels for two data sources. The
 * recent-projects list comes from the shared ProjectOptions instance.
 */
using System;
using SelsaRen.Common.BusinessLogic;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI;
using SelsaRen.Generate.Properties;
using SelsaRen.Generate.Core.ProjectsManagement;

namespace SelsaRen.Generate.Core.ProjectManagement
{
    internal class ProjectFactory: IProjectFactory2
    {
        #region Additional members
        
        private AxProjectActions.IProjectAccessorFactory m_projectaccessfactory;

        public AxProjectActions.IProjectAccessorFactory ProjectAccessorFactory
        {
            get { return m_projectaccessfactory; }
            set { m_projectaccessfactory = value; }
        }


        #endregion
        
        /// <summary>
        /// Held separately from RecentProjects, which reads ProjectOptions instead, so changing
        /// this list does not affect the RecentProjects property.
        /// </summary>
        private System.Collections.ArrayList m_recentfiles = new System.Collections.ArrayList();
        public System.Collections.ArrayList RecentFiles
        {
            get
            {
                return m_recentfiles;
            }
            set
            {
                m_recentfiles = value;
            }
        }

        public bool CanCreateProjectFromLastSaved
        {
            get { return true; }
        }
        public string DefaultProjectName
        {
            get { return "Project1"; }
        }
        public string FileExtension
        {
            get { return "axgn"; }
        }
        public string FileTypeName
        {
            get { return "SelsaRen Generate project"; }
        }
        public string DatasourceName1
        {
            get { return "Datasource"; }
        }
        public string DatasourceName2
        {
            get { return "Output type"; }
        }
        /// <summary>
        /// Paired with DatasourceName1 and DatasourceName2, which give the labels for the two
        /// sources.
        /// </summary>
        public bool HasTwoDataSources
        {
            get { return true; }
        }
        public RecentFileList RecentProjects
        {
            get { return ProjectOptions.Instance.RecentProjects; }
        }
        public Project CreateNewProject()
        {
            SelsaRen.Generate.Core.ProjectsManagement.GenerateProject project = new GenerateProject();
            project.New();
            return project;
        }
        /// <summary>
        /// Loads like OpenProjectFromFile but reports failures with template-oriented messages, and
        /// does not include the path in the missing-file error.
        /// </summary>
        public Project CreateNewProject(string existingFile)
        {
            SelsaRen.Generate.Core.ProjectsManagement.GenerateProject project = new GenerateProject();
            if (string.IsNullOrEmpty(existingFile))
            {
                throw new ApplicationException(ResourceStrings.SpecifyFileName);
            }

            if (!System.IO.File.Exists(existingFile))
            {
                throw new ApplicationException(ResourceStrings.CannotLoadTemplate);
            }
            // Cleared only while loading; the finally block sets it back to true even when loading
            // throws.
            project.HandleException = false;
            try
            {
                // The second argument is passed as false, and a false result is reported as
                // CannotLoadProject.
                if (!project.LoadFromFile(existingFile, false))
                {
                    throw new ApplicationException(ResourceStrings.CannotLoadProject);
                }
            }
            catch (Exception ex)
            {
                // Rewrapping keeps only the message, so the inner exception's type and stack trace
                // are lost; this includes the ApplicationException thrown just above.
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                project.HandleException = true;
            }
            return project;
        }
        /// <summary>
        /// Builds the same blank project as CreateNewProject().
        /// </summary>
        public Project CreateNewProjectFromLastSaved()
        {
            SelsaRen.Generate.Core.ProjectsManagement.GenerateProject project = new GenerateProject();
            project.New();
            return project;
        }
        public Project OpenProjectFromFile(string fileName)
        {
            // The project is constructed before the path checks, so an invalid path still creates
            // and discards one GenerateProject.
            SelsaRen.Generate.Core.ProjectsManagement.GenerateProject project = new GenerateProject();
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ApplicationException(ResourceStrings.FileNameShouldBeSpecified);
            }

            if (!System.IO.File.Exists(fileName))
            {
                // The missing path is passed to string.Format so the message can name it.
                throw new ApplicationException(string.Format(ResourceStrings.FileNotFound, fileName));
            }
            project.HandleException = false;
            try
            {
                if (!project.LoadFromFile(fileName, false))
                {
                    throw new ApplicationException(ResourceStrings.CannotLoadProject);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                project.HandleException = true;
            }
            return project;
        }
    }
}
