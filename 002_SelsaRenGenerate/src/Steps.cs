/// <summary>
/// Steps during loading the app
/// </summary>
public enum Steps
{
    /// <summary>
    /// ConnectionAdvanced is zero, so it, not ConnectionInstant, is the default step.
    /// </summary>
    ConnectionAdvanced = 0,
    ConnectionInstant = 1,
    Advanced = 2,
    Exporting = 3
}
