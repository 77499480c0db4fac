using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds paths over the waypoints of one zone: the direct children of this object, as
/// WaypointCreator places them. Two waypoints are linked when they are no farther apart than
/// connectionDistance. A request is answered before InsertInQueue returns, so a walk starts at
/// once.
/// </summary>
public class WaypointPathfinder : MonoBehaviour
{
    private class PathRequest
    {
        public Vector3 start;
        public Vector3 end;
        public Action<List<Vector3>> callback;
    }

    public float connectionDistance = 3f;

    private List<Transform> _waypoints;
    private Queue<PathRequest> _requests = new Queue<PathRequest>();
    private bool _processing;

    /// <summary>
    /// The callback gets the points to walk through, ending with the end position, or an empty
    /// list when the end cannot be reached. A request made from a callback waits for the one being
    /// answered.
    /// </summary>
    public void InsertInQueue(Vector3 start, Vector3 end, Action<List<Vector3>> callback)
    {
        _requests.Enqueue(new PathRequest { start = start, end = end, callback = callback });

        if (_processing)
        {
            return;
        }

        _processing = true;
        try
        {
            while (_requests.Count > 0)
            {
                PathRequest request = _requests.Dequeue();
                request.callback(FindPath(request.start, request.end));
            }
        }
        finally
        {
            _processing = false;
        }
    }

    /// <summary>
    /// Position of the waypoint with this name.
    /// </summary>
    public Vector3 GetNamedPoint(string pointName)
    {
        foreach (Transform waypoint in GetWaypoints())
        {
            if (waypoint.name == pointName)
            {
                return waypoint.position;
            }
        }

        Debug.LogError("No waypoint named " + pointName + " in " + name);
        return Vector3.zero;
    }

    private List<Transform> GetWaypoints()
    {
        if (_waypoints == null)
        {
            _waypoints = new List<Transform>();
            foreach (Transform child in transform)
            {
                _waypoints.Add(child);
            }
        }

        return _waypoints;
    }

    /// <summary>
    /// Walks from the waypoint nearest to start to the waypoint nearest to end along the shortest
    /// chain of linked waypoints (Dijkstra), then to end. An end within reach of start is walked to
    /// directly.
    /// </summary>
    private List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        List<Vector3> path = new List<Vector3>();

        if (Vector3.Distance(start, end) <= connectionDistance)
        {
            path.Add(end);
            return path;
        }

        List<Transform> waypoints = GetWaypoints();
        int count = waypoints.Count;
        if (count == 0)
        {
            return path;
        }

        int from = GetNearestWaypoint(start);
        int to = GetNearestWaypoint(end);

        float[] distance = new float[count];
        int[] previous = new int[count];
        bool[] done = new bool[count];
        for (int i = 0; i < count; i++)
        {
            distance[i] = float.MaxValue;
            previous[i] = -1;
        }
        distance[from] = 0f;

        for (int step = 0; step < count; step++)
        {
            int current = -1;
            for (int i = 0; i < count; i++)
            {
                if (!done[i] && distance[i] < float.MaxValue && (current == -1 || distance[i] < distance[current]))
                {
                    current = i;
                }
            }

            if (current == -1 || current == to)
            {
                break;
            }

            done[current] = true;
            Vector3 currentPosition = waypoints[current].position;
            for (int i = 0; i < count; i++)
            {
                if (done[i])
                {
                    continue;
                }

                float link = Vector3.Distance(currentPosition, waypoints[i].position);
                if (link <= connectionDistance && distance[current] + link < distance[i])
                {
                    distance[i] = distance[current] + link;
                    previous[i] = current;
                }
            }
        }

        if (distance[to] == float.MaxValue)
        {
            return path;
        }

        for (int i = to; i != -1; i = previous[i])
        {
            path.Insert(0, waypoints[i].position);
        }
        path.Add(end);
        return path;
    }

    private int GetNearestWaypoint(Vector3 position)
    {
        List<Transform> waypoints = GetWaypoints();
        int nearest = 0;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < waypoints.Count; i++)
        {
            float d = Vector3.Distance(position, waypoints[i].position);
            if (d < nearestDistance)
            {
                nearest = i;
                nearestDistance = d;
            }
        }

        return nearest;
    }
}
