/*
 * Moves a character along a list of waypoints each frame and smoothly turns it toward its heading.
 * MoveToTarget stores the speed, final facing and delete flag, then queues a path request with the
 * zone's pathfinder. The result arrives later through SetList, which replaces Path. Update walks
 * toward Path[0] and drops each point once reached. When the list empties it stops, either
 * removing the character from the scene or turning it to the stored direction. Two shoulder-height
 * raycasts look for characters ahead and insert a side-step waypoint at the front of the path.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementController : MonoBehaviour {
    private const float ROTATION_SPEED = 4f;

    public Transform _transform;
    public List<Vector3> Path = new List<Vector3>();
    public bool IsMoving;
    public float maxDistance = 1.5f;
    public WaypointsZone Zone;

    /// <summary>
    /// -1 means keep the current facing; 0 to 7 map to yaw angles in GetAngleFromDirection.
    /// </summary>
    private int _agentDirection;
    private float _currentSpeed;
    /// <summary>
    /// Rotation speed multiplier: 2 while more than 1 unit from the current waypoint, otherwise 1.
    /// </summary>
    private float _deltarotationSpeed = 1f;
    private bool _isRotate;
    private Quaternion _newRotation;
    private bool _deleteAfter = false;
    private float _radius;
    private float delta = 0.005f;
    private bool _checkObstacle = true;
    public bool IsDeleteAfterMove { get { return _deleteAfter; } }

    /// <summary>
    /// Set while avoiding one detected character, so further hits are ignored; _hitTr and dist hold
    /// that character and its distance at detection.
    /// </summary>
    private bool _oneTimeDetected = false;
    private Vector3 halfUp;

    private RaycastHit _hit;
    private Vector3 _help;
    private float dist;

    private Transform _hitTr;

    public void Awake() {
        _transform = transform;
        halfUp = Vector3.up / 2f;
        if (GetComponent<CapsuleCollider>() != null) {
            _radius = GetComponent<CapsuleCollider>().radius;
        }
    }

    private void Update() {
        if (_isRotate) {
            // Each frame closes a fraction of the remaining angle; at 60 fps with a multiplier of
            // 1 that fraction is 4/60, about 0.067.
            _transform.rotation = Quaternion.Lerp(_transform.rotation, _newRotation, ROTATION_SPEED * _deltarotationSpeed * Time.deltaTime);
            float angle = Quaternion.Angle(transform.rotation, _newRotation);
            if (angle <= delta) {
                _isRotate = false;
            }
        }

        if (Path.Count > 0) {
            MoveMethod();
        } else if (IsMoving) {
            AgentStop();
        }
    }

    public void Stop() {
        if (IsMoving) {
            AgentStop();
        }
    }

    public void ResetMovement() {
        Path.Clear();
    }

    private void AgentStop() {
        IsMoving = false;
        _currentSpeed = 0;

        if (_deleteAfter) {
            // Cleared before removal, so a later stop goes to SetDirection instead of removing
            // again.
            _deleteAfter = false;
            GameController.Instance.RemoveCharacterFromScene(GetComponent<CharacterSystem.BaseCharacter>().characterName);
        } else {
            SetDirection(_agentDirection);
        }
    }

    public void SetDirection(int direction) {
        if (direction == -1) {
            return;
        }
        _newRotation = Quaternion.Euler(0, GetAngleFromDirection(direction), 0);
        _isRotate = true;
    }

    public float GetCurrentSpeed() {
        return _currentSpeed;
    }

    public void FindPath(Vector3 startPosition, Vector3 endPosition) {
        // Path is left unchanged until the pathfinder calls SetList.
        PathfinderManager.Instance.ZonePathfinder(Zone).InsertInQueue(startPosition, endPosition, SetList);
    }

    protected virtual void SetList(List<Vector3> path) {
        // A null result leaves the current path and state untouched.
        if (path == null) {
            return;
        }
        Path.Clear();
        Path = path;
        if (Path.Count > 0) {
            IsMoving = true;
        } else {
            // An empty path stops at once, applying the deletion or the final facing.
            AgentStop();
        }
    }

    public void MoveToTarget(Vector3 target, float speed, int directionAfter = -1, bool deleteObj = false) {
        // These take effect immediately, so any previous path keeps being walked at the new speed
        // until the new path arrives.
        _deleteAfter = deleteObj;
        _currentSpeed = speed;
        _agentDirection = directionAfter;
        FindPath(_transform.position, target);
    }

    private void MoveMethod() {
        if (Path.Count > 0) {
            IsMoving = true;
            Vector3 waypoint = Path[0];

            Vector3 temp = waypoint - _transform.position;
            // Zeroing y restricts the turn to yaw.
            temp.y = 0;
            Quaternion tt = Quaternion.LookRotation(temp);
            _newRotation = tt;
            _isRotate = true;

            _transform.position = Vector3.MoveTowards(_transform.position, waypoint, _currentSpeed * Time.deltaTime);

            //check for obstacle
            if (_checkObstacle && MonoSingleton<Assets.Scripts.Cutscene.ActionManager>.Instance.IsRunning == false) {
                CheckForObstacle();
            }

            // A point within 0.15 counts as reached; the speed check below still measures against
            // this waypoint.
            if (Vector3.Distance(_transform.position, waypoint) < 0.15f) {
                Path.RemoveAt(0);
            }

            if (Vector3.Distance(_transform.position, waypoint) > 1) {
                _deltarotationSpeed = 2f;
            } else {
                _deltarotationSpeed = 1f;
            }
        }
    }

    private void CheckForObstacle() {
        // raycast from sholders
        Vector3 start = _transform.position + halfUp;
        // The rays start a quarter unit to each side, half a unit above the pivot.
        Vector3 right = start + _transform.right / 4f;
        Vector3 left = start - _transform.right / 4f;
        // The left ray is cast only when the right one misses; either hit fills _hit.
        if (Physics.Raycast(right, _transform.forward, out _hit, maxDistance) || Physics.Raycast(left, _transform.forward, out _hit, maxDistance)) {
            Collider col = _hit.collider;
            if (col.name != name && col.gameObject.CompareTag("Character") && !_oneTimeDetected) {
                _oneTimeDetected = true;
                _hitTr = _hit.transform;
                dist = Vector3.Distance(_transform.position, _hitTr.position);
                MovementController hitMoveCont = col.GetComponent<MovementController>();

                if (hitMoveCont == null) {
                    return;
                }

                if (!hitMoveCont.IsMoving) {
                    // This compares the blocker's and the destination's squared distances from the
                    // world origin, not the distance between them. A blocker at (3,0,1) gives 10
                    // and a target at (2,0,2) gives 8; the difference of 2 is under 20, so the
                    // blocker counts as standing at the destination.
                    float x = Mathf.Abs(_hitTr.position.sqrMagnitude - Path[Path.Count - 1].sqrMagnitude);
                    if (x < 20) {
                        _oneTimeDetected = false;
                        _hitTr = null;

                        MainCharacterAI ai = GetComponent<MainCharacterAI>();
                        // With AI actions queued, the current stage is broken; otherwise the
                        // character keeps walking.
                        if (ai.ActionQueue.Count > 0) {
                            _checkObstacle = false;
                            InvokeHelper.Invoke(()=> { _checkObstacle = true; }, 1f);
                            ai.BreakStage();
                        }
                        return;
                    }
                }

                // The step-aside side depends on whether the blocker faces +z in world space.
                float direction = _hitTr.forward.z > 0 ? 1 : -1;
                // The offset is half the sum of both scaled capsule radii; radii of 0.5 and 0.5 at
                // scale 1 give 0.5.
                float nextPos = col.GetComponent<CapsuleCollider>().radius * _hitTr.localScale.x +
                    _radius * _transform.localScale.x;
                nextPos = nextPos / 2f;

                // A standing blocker also shifts the detour point along z by half the detection
                // distance; a moving blocker keeps its z.
                Vector3 insertPoint = new Vector3(_hitTr.position.x + nextPos * direction,
                    _transform.position.y,
                    _hitTr.position.z + (!hitMoveCont.IsMoving ? (dist / 2f) * direction : 0));
                Path.Insert(0, insertPoint);

                // This needs at least three points. The old first waypoint is dropped, and the
                // next one too if it lies beyond the detour in z.
                if (Path.Count > 1 && Path.Count != 2) {
                    Path.RemoveAt(1);
                    if (Path.Count > 1 && Path.Count != 2) {
                        if (Path[1].z > insertPoint.z)
                            Path.RemoveAt(1);
                    }
                }
            }
        }
        // Detection resets once the character is farther from the blocker than when it was found.
        if (_oneTimeDetected) {
            if (_hitTr == null || Vector3.Distance(_transform.position, _hitTr.position) > dist) {
                _oneTimeDetected = false;
                _hitTr = null;
            }
        }
    }

    /// <summary>
    /// Codes 0 to 7 step by 45 degrees from 180. Code 4 gives 360, the same facing as the 0
    /// returned for unknown codes.
    /// </summary>
    private float GetAngleFromDirection(int direction) {
        switch (direction) {
            case 0:
                return 180;
            case 1:
                return 225;
            case 2:
                return 270;
            case 3:
                return 315;
            case 4:
                return 360;
            case 5:
                return 45;
            case 6:
                return 90;
            case 7:
                return 135;
            default:
                return 0;
        }
    }

    public void OnApplicationQuit() {
        // A character still walking toward its removal is removed on quit.
        if (IsMoving && _deleteAfter) {
            GameController.Instance.RemoveCharacterFromScene(GetComponent<CharacterSystem.BaseCharacter>().characterName);
        }
    }
}
