/*
 * Plain enums for actions, connection kinds, source kinds, script placement and script origin,
 * with implicit values from 0.
 */
namespace SelsaRen.DataGenerator
{
    public enum Actions
    {
        Deleting = 0,
        Inserting,
        Exporting,
        ExecutingPreProcessingScript,
        ExecutingPostProcessingScript
    }

    public enum ConnectionType
    {
        Standard = 0,
        Alias,
        ScriptFile
    }

    public enum SourceType
    {
        Table = 0,
        View
    }

    public enum ScriptHierarchy
    {
        PreProcessing = 0,
        PostProcessing
    }

    public enum ScriptType
    {
        External = 0,
        Internal,
        /// <summary>
        /// None is last with value 2, so a default ScriptType is External, not None.
        /// </summary>
        None
    }
}
