/// <summary>
/// Whether a resolver may settle a conflict on its own: KeepLocalSaves keeps the local save when
/// level and coins match on both sides; Disabled always asks the player.
/// </summary>
public enum AutoMergeBehaviour
{
    KeepLocalSaves,
    Disabled
}
