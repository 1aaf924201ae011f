/*
 * Renders a database object's dependency diagram to an Image through a DependencyExplorerControl
 * and caches each result by object name, layout and display type. GetBitmap answers from
 * GrapherCache when it can; on a miss it builds a new control from the connection string, Layout
 * and Display and calls CreateBitmap. CreateBitmap has the control show the object, writes the
 * diagram to a random temp file, loads that file as the image and stores it in the cache.
 * ApplyLayout only changes the settings that later builds and cache lookups use.
 */
using System.IO;
using System.Runtime.CompilerServices;
using SelsaRen.Dependency;
using SelsaRen.Generate.ViewModel.Common;
using DependencyExplorer.UI;
using DevExpress.XtraEditors.Controls;
using System.Drawing;
using SelsaRen.Generate.ViewModel.Grid;
using SelsaRen.Generate.ViewModel.Relations;


namespace SelsaRen.Generate.Core
{
    public class DependencyGrapher: IGraphing
    {
        public string ConnectionString { get; set; } = string.Empty;

        public DependencyGrapher(string connectionString,DependencyExplorer.Model.Types.LayoutType layout,
            DependencyExplorer.Model.Types.DependencyDisplayType display)
        {
            ConnectionString = connectionString;
            Layout = layout;
            Display = display;
            Init();
            cache = new GrapherCache();
        }

        public GrapherCache cache;

        public DependencyExplorerControl Control { get; set; }

        public DependencyExplorer.Model.Types.LayoutType Layout { get; set; }
        public DependencyExplorer.Model.Types.DependencyDisplayType Display { get; set; }

        public System.Drawing.Image CreateBitmap(string owner,string objectName)
        {
            Image image = null;

            //put it in temp folder
            var tempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // If the control cannot show the object, no file is written, the File.Exists check
            // fails and null is returned without caching.
            if (Control.ShowDependenciesForObject(owner, objectName))
            {
                Control.CreateImage(tempFileName);
                Control.Clear();
            }

            if (File.Exists(tempFileName))
            {
                image = Image.FromFile(tempFileName);
                cache.Store(owner +"."+objectName,Layout,Display,image);
            }

            return image;
        }

        public System.Drawing.Image GetBitmap(string owner,string objectName)
        {
            string key = owner + "." + objectName;
            if(cache.Exist(key,Layout,Display))
            {
                return cache.Retrive(key,Layout,Display);
            }

            // Each miss gets a fresh control, so the Layout and Display last set through
            // ApplyLayout are the ones applied.
            Init();
            return CreateBitmap(owner, objectName);
        }

        void Init()
        {
            Control = new DependencyExplorerControl();
            new DependencyExplorerControlBuilder(Control, ConnectionString,Layout,Display).Build();
        }

        public void ApplyLayout(DependencyExplorer.Model.Types.LayoutType dependencyLayoutType,
            DependencyExplorer.Model.Types.DependencyDisplayType displayType)
        {
            Layout = dependencyLayoutType;
            Display = displayType;
        }
    }
}
