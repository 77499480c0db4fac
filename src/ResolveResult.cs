/// <summary>
/// Which side of a save conflict survives.
/// </summary>
public enum ResolveResult
{
    KeepLocalSaves,
    GetServerSaves
}
