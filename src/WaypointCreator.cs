/*
 * On each Fire1 press, casts a ray from the main camera through the mouse and places a waypoint
 * prefab, loaded from Resources in Start, at the hit point.
 */
using UnityEngine;

public class WaypointCreator : MonoBehaviour
{
	GameObject waypointPrefab;

	void Start()
	{
		waypointPrefab = Resources.Load ("Prefabs/Waypoint") as GameObject;
	}
	
	void Update ()
	{
		if (Input.GetButtonDown ("Fire1")) {
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0));
			RaycastHit hit;
			
			if (Physics.Raycast (ray, out hit, Mathf.Infinity)) {
				GameObject waypoint = Instantiate (waypointPrefab) as GameObject;
				waypoint.name = "Waypoint";
				waypoint.transform.position = hit.point;
				// SetParent keeps the world position, so the waypoint stays at the hit point.
				waypoint.transform.SetParent (transform);
			}
		}
	}	
}
