/// <summary>
/// Progress of save-conflict resolution. NotNeeded is the default, before any resolve.
/// </summary>
public enum ResolveStatus
{
    NotNeeded = 0,
    ResolvingSaves,
    ResolvingSavesOnMismatch,
    ResolvingSavesOnInternetBecameAvailable,
    Resolved
}
