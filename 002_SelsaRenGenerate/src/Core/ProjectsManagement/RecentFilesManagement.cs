using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Xml.Serialization;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI;
using SelsaRen.Generate.ViewModel.Common;

namespace SelsaRen.Generate.Core.ProjectsManagement
{
    /// <summary>
    /// RecentProjectsManagement.
    /// </summary>
    [Serializable]
    public class RecentFilesManagement
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="RecentFilesManagement" /> class.
        /// </summary>
        public RecentFilesManagement()
        {
            // Every construction, including one made during deserialization, replaces the shared
            // instance, so Instance returns whichever object was created last.
            s_instance = this;
        }

        /// <summary>
        /// Gets or sets the recent files.
        /// </summary>
        /// <value>
        /// The recent files.
        /// </value>
        public RecentFileList RecentProjects
        {
            get
            {
                if (null == m_recentProjects)
                {
                    m_recentProjects = new RecentFileList();
                }
                else
                {
                    // Each read prunes entries whose files no longer exist on disk, so the list
                    // can shrink between reads and the getter is not side-effect free.
                    CheckRecentProjects(m_recentProjects);
                }

                return m_recentProjects;
            }
            set => m_recentProjects = value;
        }

        /// <summary>
        /// If no instance exists yet, the constructor stores the new object, so later calls return
        /// that same one.
        /// </summary>
        [XmlIgnore]
        public static RecentFilesManagement Instance => s_instance ?? new RecentFilesManagement();
        
        /// <summary>
        /// Checks the recent projects.
        /// </summary>
        /// <param name="recentProjects">
        /// The recent files.
        /// </param>
        private void CheckRecentProjects(RecentFileList recentProjects)
        {
            foreach (var file in recentProjects.GetArraySortedByPin())
            {
                if (!File.Exists(file.FilePath))
                {
                    recentProjects.Remove(file.FilePath);
                }
            }
            
        }

        private RecentFileList m_recentProjects;
        private static RecentFilesManagement s_instance;
    }
}
