using DependencyExplorer.Model.Factory;
using DependencyExplorer.Model.Builders;
using System.Drawing;

namespace SelsaRen.Generate.Core
{
    /// <summary>
    /// Entries are keyed by the triple of connection string, layout and display, so one connection
    /// can hold several graphs, one per layout and display pair. Store returning false means only
    /// that there was no room. Retrive can still return null, so callers should treat null as a
    /// miss, even after Exist.
    /// </summary>
    public interface ICacheable
    {
        /// <summary>
        /// Check if graph exists for specific connection
        /// </summary>
        /// <param name="connectionString">Connection from database</param>
        /// <param name="layout">Layout of the graph to check for</param>
        /// <param name="display">Display of the graph to check for</param>
        bool Exist(
            string connectionString,
            DependencyExplorer.Model.Types.LayoutType layout,
            DependencyExplorer.Model.Types.DependencyDisplayType display);

        /// <summary>
        /// Get exact image from cache if exist for specific target
        /// <param name="connectionString">From which database image should be pulled</param>
        /// <param name="layout">Which layout</param>
        /// <param name="display">And which display</param>
        /// </summary>
        /// <returns>Return graph or null if it does not exist</returns>
        Image Retrive(
            string connectionString, 
            DependencyExplorer.Model.Types.LayoutType layout, 
            DependencyExplorer.Model.Types.DependencyDisplayType display);

        /// <summary>
        /// Store image in cache memory
        /// </summary>
        /// <param name="connectionString">Connection string to database where object lives to be used for store operation</param>
        /// <param name="layout">Layout type for graph</param>
        /// <param name="display">Display type for graph</param>
        /// <param name="graph">Image graph</param>
        /// <returns>Return false only if there was no space to store graph, true all other cases</returns>
        bool Store(
            string connectionString,
            DependencyExplorer.Model.Types.LayoutType layout,
            DependencyExplorer.Model.Types.DependencyDisplayType display,
            Image graph);
    }
}
