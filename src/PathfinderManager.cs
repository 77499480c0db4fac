/*
 * Exposes the scene's waypoint pathfinders through a static Instance that is set in Awake, which
 * also activates every pathfinder.
 */
using UnityEngine;

public class PathfinderManager : MonoBehaviour
{
    /* Quests
     * Passerby1
     * Car
     */

    public WaypointPathfinder[] waypointPathfinders;

    [Tooltip("Quests\nPasserby1\nCar")]
    static PathfinderManager instance;

    public static PathfinderManager Instance
    {
        get
        {
            return instance;
        }

        private set
        {

        }
    }

    public WaypointPathfinder ZonePathfinder(WaypointsZone zone)
    {
        // The array must be ordered like WaypointsZone, since the enum's integer value is the
        // index.
        return waypointPathfinders[(int)zone];
    }

    void Awake()
    {
        instance = this;
        foreach (WaypointPathfinder wp in waypointPathfinders)
            wp.gameObject.SetActive(true);
    }
	

}
