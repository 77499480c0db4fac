/// <summary>
/// Icon shown over a building: its timed build in progress, or waiting for the player's tap.
/// </summary>
public enum BuildingIconType
{
    BuildingState,
    WaitingForButton
}
