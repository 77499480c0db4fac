/*
 * Moves the object in its parent's local space toward endPoint along a spiral, sine-wave or
 * straight path chosen by movementType. Changing movementType at runtime is detected in Update,
 * which rebases the path on the current position. Within 0.5 units of endPoint, movement stops and
 * OnMovementFinished fires once. Start needs a parent, which it turns to face endPoint. When track
 * is on, the path is drawn with a LineRenderer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdMovement : MonoBehaviour, IWeightObject
{
    [HeaderAttribute("Spiral Movement Settings")]
    public float spiralRadius = 2f;
    public float radiusDecreaseSpeed = 0.2f;
    public float spiralTime = 5f;
    public float K1 = 2;
    public float K2 = 0.2f;

    [HeaderAttribute("Sinusoidal Movement Settings")]
    public float sinForwardSpeed = 1f;
    public float amlitudeSpeed = 0.5f;
    public float amplitudeMax = 10f;

    [HeaderAttribute("Linear Movement Settings")]
    public float linearSpeed = 5f;

    public BirdMovementType movementType;

    public bool track;

    /// <summary>
    /// Target in world space; paths are computed in parent-local space and converted with the
    /// parent's transform.
    /// </summary>
    public Vector3 endPoint;

    private BirdMovementType _currentMovementType;
    private Transform _transform;
    private LineRenderer _lineRenderer;
    private List<Vector3> _TrackPoints;
    private Vector3 _tempPositon;

    /// <summary>
    /// Once set, type changes are no longer picked up, so the bird stays stopped.
    /// </summary>
    private bool _isMovementFinished;

    public event Action OnMovementFinished;

    private Vector3 _startPos;

    public float verticalSpeed;
    float _spiralRadius;
    private float _spiralTime;
    /// <summary>
    /// The spiral offset at its start time, subtracted each step so the first spiral point equals
    /// the position the spiral began from.
    /// </summary>
    private Vector3 _logSpiralFixPos;

    [HideInInspector]
    public bool isSpiralMovement;

    /// <summary>
    /// Accumulates sine phase across switches, so resuming the wave continues from where it left
    /// off.
    /// </summary>
    private float _sinPeriod;
    private Vector3 _direction;

    public float weight = 1f;
    public float Weight { get { return weight; } }

    void Start()
    {
        _transform = GetComponent<Transform>();
        _startPos = _transform.position;
        _lineRenderer = GetComponent<LineRenderer>();
        _tempPositon = _transform.localPosition;
        _spiralRadius = spiralRadius;
        _direction = (endPoint - _transform.position).normalized;
        // Turning the parent makes its local z axis point at endPoint, along which the sine path
        // advances.
        _transform.parent.LookAt(endPoint);
        _TrackPoints = new List<Vector3>();
        _TrackPoints.Add(_transform.position);
        if (track)
        {
            if (_lineRenderer == null)
            {
                _lineRenderer = gameObject.AddComponent<LineRenderer>();
            }
            StartCoroutine(TrackPoint());
        }
    }
    
    void Update()
    {
        // Rebases only on a change of type, not every frame; each rebase resets the spiral and
        // sine origins.
        if (!_isMovementFinished && movementType != _currentMovementType)
        {
            RefershMovementParams(movementType);
        }

        switch (movementType)
        {
            case BirdMovementType.Spiral:
                SpiralMovement();
                break;
            case BirdMovementType.Sinusoidal:
             SinusoidalMovemant();
             break;
            case BirdMovementType.Linear:
             LinearMovement();
             break;
            case BirdMovementType.None:
                break;
            default:
                break;
        }

        if (!_isMovementFinished && Vector3.Distance(_transform.position, endPoint) < 0.5f)
        {
            _isMovementFinished = true;
            movementType = BirdMovementType.None;
            if (OnMovementFinished != null)
            {
                OnMovementFinished();
            }
        }

        if (track)
        {
            Debug.DrawLine(_transform.parent.position, endPoint, Color.white);
        }
    }

    void RefershMovementParams(BirdMovementType type)
    {
        _currentMovementType = movementType;
        _tempPositon = _transform.localPosition;
        // Local direction to endPoint, used by linear movement.
        _direction = (_transform.parent.InverseTransformPoint(endPoint) - _tempPositon).normalized;
        switch (type)
        {
            case BirdMovementType.Spiral:
                isSpiralMovement = true;
                _spiralRadius = spiralRadius;
                // Sign of the angle from the facing's x; the signed angle in radians shifts the
                // spiral's start time.
                var s = _transform.forward.x > 0 ? 1 : -1;
                var angle = Vector3.Angle(_transform.forward, (endPoint - _startPos).normalized) * s;
                angle *= Mathf.Deg2Rad;
                _spiralTime = spiralTime + angle;
                // At the first step this offset cancels the sin/cos terms, giving Xn =
                // _tempPositon.x and Zn = _tempPositon.z, so the bird does not jump.
                _logSpiralFixPos = new Vector3(_spiralRadius * Mathf.Sin(K2 * Mathf.Deg2Rad * (_spiralTime)), 0, _spiralRadius * Mathf.Cos(K2 * Mathf.Deg2Rad * (_spiralTime)));
                break;
            case BirdMovementType.Sinusoidal:
                // Subtracts the current sine offset so Xn = _tempPositon.x + A·sin resumes near
                // the current x.
                _tempPositon.x -= amplitudeMax * Mathf.Sin(_sinPeriod * amlitudeSpeed);
                break;
            case BirdMovementType.Linear:
                
                break;
            case BirdMovementType.None:
                break;
            default:
                break;
        }
    }

    void SpiralMovement()
    {
        float Zn = _tempPositon.z - _logSpiralFixPos.z + _spiralRadius * Mathf.Cos(K2 * Mathf.Deg2Rad * (_spiralTime));
        float Xn = _tempPositon.x - _logSpiralFixPos.x + _spiralRadius * Mathf.Sin(K2 * Mathf.Deg2Rad * (_spiralTime));
        float Yn = _transform.localPosition.y;
        // Height rises by verticalSpeed units per second independently of the spiral.
        Yn += Time.deltaTime * verticalSpeed;
        _spiralTime -= Time.deltaTime;
        // With the defaults, a radius of 2 shrinking by 0.2 per second reaches zero after about 10
        // s, which ends the spiral.
        if (_spiralRadius > 0)
        {
            _spiralRadius -= Time.deltaTime * radiusDecreaseSpeed;
        }
        else
        {
            // Clearing isSpiralMovement is the signal BirdMovementAI waits for.
            isSpiralMovement = false;
            movementType = BirdMovementType.None;
            _currentMovementType = BirdMovementType.None;
        }
        var pos = new Vector3(Xn, Yn, Zn);
        // Faces the next point before moving onto it, so the bird looks along its path.
        _transform.LookAt(_transform.parent.TransformPoint(pos));
        _transform.localPosition = pos;
    }

    void SinusoidalMovemant()
    {
        _sinPeriod += Time.deltaTime;
        float Zn = _transform.localPosition.z + Time.deltaTime * sinForwardSpeed;
        float Xn = _tempPositon.x + amplitudeMax * Mathf.Sin(_sinPeriod * amlitudeSpeed);
        float Yn = _transform.localPosition.y;
        var pos = new Vector3(Xn, Yn, Zn);
        _transform.LookAt(_transform.parent.TransformPoint(pos));
        _transform.localPosition = pos;
    }

    void LinearMovement()
    {
        // Advances linearSpeed units per second along the local direction to endPoint.
        var posTemp = _transform.localPosition + _direction * Time.deltaTime * linearSpeed;
        _transform.LookAt(_transform.parent.TransformPoint(posTemp));
        _transform.localPosition = posTemp;
    }

    IEnumerator TrackPoint()
    {
        while (track)
        {
            // A point is added only if it is not already recorded, so a stationary bird adds none;
            // the line is refreshed every 0.2 s.
            if (!_TrackPoints.Contains(_transform.position))
            {
                _TrackPoints.Add(_transform.position);
            }
            var points = new Vector3[_TrackPoints.Count];
            _TrackPoints.CopyTo(points);
            _lineRenderer.SetVertexCount(points.Length);
            _lineRenderer.SetPositions(points);
            yield return new WaitForSeconds(0.2f);
        }
        // Turning track off ends the loop and drops the recorded path.
        _TrackPoints.Clear();
    }

    [ContextMenu("Clear Track")]
    public void ClearTrack()
    {
        _TrackPoints.Clear();
    }
}
