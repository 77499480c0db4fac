/// <summary>
/// Waypoint network a character walks on; the number is the index of its pathfinder in
/// PathfinderManager.waypointPathfinders.
/// </summary>
public enum WaypointsZone
{
    Quests,
    Passerby1,
    Car
}
