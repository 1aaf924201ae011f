/// <summary>
/// Indctates what is chosen for generating data
/// </summary>
public enum GenerationType
{
    /// <summary>
    /// Instant is zero, so it is the default when nothing is chosen.
    /// </summary>
    Instant = 0,
    Advanced = 1
}
