/*
 * Caches rendered dependency graph images by connection string, layout and display type, and
 * prepares a dependency explorer control for a database. GrapherCache keeps images in a dictionary
 * keyed by a tuple of those three values. DependencyExplorerControlBuilder hides the control's
 * surrounding panels, then starts it with the server and database taken from its connection
 * string.
 */
using SelsaRen.Common.Dependency.GraphBuilders.Concrete.Decorators.Builders;
using DependencyExplorer.Model.Types;
using System.Drawing;
using SelsaRen.Common.Dependency.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// Tuple keys compare by value, so the same connection string, layout and display always find
    /// the same entry.
    /// </summary>
    public class GrapherCache : ICacheable
    {
        public GrapherCache()
        {
            Cache = new Dictionary<Tuple<string, LayoutType, DependencyDisplayType>, Image>();
        }

        public Dictionary<Tuple<string, LayoutType, DependencyDisplayType>, Image> Cache { get; set; }

        /// <summary>
        /// Once this many entries exist, Store adds nothing more. No entry is ever evicted.
        /// </summary>
        private int maxItems = 100;

        public bool Exist(string connectionString, LayoutType layout, DependencyDisplayType display)
        {
            return Cache.ContainsKey(new Tuple<string, LayoutType, DependencyDisplayType>(connectionString, layout, display));
        }

        /// <summary>
        /// Returns null when the key is missing, because the KeyNotFoundException is caught and
        /// ignored.
        /// </summary>
        public Image Retrive(string connectionString, LayoutType layout, DependencyDisplayType display)
        {
            Image graph = null;
            try
            {
                graph = Cache[new Tuple<string, LayoutType, DependencyDisplayType>(connectionString, layout, display)];
            }
            catch (Exception)
            { }
            return graph;
        }

        /// <summary>
        /// Returns false in two cases: when the cache is full, and when the key already exists. An
        /// existing image is never replaced.
        /// </summary>
        public bool Store(string connectionString, LayoutType layout, DependencyDisplayType display, Image graph)
        {
            if (Cache.Count >= maxItems)
            {
                return false;
            }
            Tuple<string, LayoutType, DependencyDisplayType> key = new Tuple<string,LayoutType,DependencyDisplayType>(connectionString, layout, display);
            if(!Cache.ContainsKey(key))
            {
                Cache.Add(key, graph);
                return true;
            }
            return false;
        }
    }

    internal class DependencyExplorerControlBuilder
    {
        private DependencyExplorer.UI.DependencyExplorerControl grapherConcrete;
        public string ConnectionString { get; set; }
        public LayoutType Layout { get; set; }
        public DependencyDisplayType Display { get; set; }

        public DependencyExplorerControlBuilder(DependencyExplorer.UI.DependencyExplorerControl concrete, string connectionString, LayoutType layout, DependencyDisplayType display)
        {
            grapherConcrete = concrete;
            ConnectionString = connectionString;
            Layout = layout;
            Display = display;
        }

        /// <summary>
        /// Call this after the properties are set. It reads ConnectionString, Layout and Display
        /// when it runs.
        /// </summary>
        public void Build()
        {
            grapherConcrete.HideDependenciesPanel();
            grapherConcrete.HideGraphOverviewPanel();
            grapherConcrete.HideRibbon();
            grapherConcrete.HideObjectBrowserPanel();
            grapherConcrete.HideZoomPanel();
            // Parses the connection string to get DataSource (server) and InitialCatalog
            // (database) for Inic.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
            if (builder != null)
            {
                string source = builder.DataSource;
                string catalog = builder.InitialCatalog;
                grapherConcrete.Inic(ConnectionString, source, catalog, 1, Layout, Display, true, null);
            }
        }

    }


}
