/*
 * Drives an orthographic camera that pans and zooms by easing toward target values instead of
 * jumping. LateUpdate reads one-finger drags, two-finger pinches or mouse drag and zoom input,
 * writes _targetPosition and _targetOrthograpicSize, then eases the camera's size and position
 * toward them each frame. FixedUpdate keeps the target inside limits built from cameraVisibleRect
 * and the current view size. Public move, follow and reset commands are dropped when their
 * CommandPriority is below MinCommandPriority, and drag input issues its moves at Drag priority.
 * Pointers over UI found by a GraphicRaycaster cannot start a drag, a pinch on two UI fingers or a
 * mouse zoom.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Ordered lowest to highest and compared by that order in IsCommandValid: with
    /// MinCommandPriority set to Drag, Default and FUE commands are dropped while Drag and High
    /// still pass.
    /// </summary>
    public enum CommandPriority
    {
        Default,
        FUE,
        Drag,
        High,
    }

    /// <summary>
    /// Multiplied by Time.deltaTime to give the Lerp factor for the size, so 3 at 60 fps closes
    /// about 5% of the remaining gap per frame.
    /// </summary>
    public float zoomLerpValue = 3f;

    public Camera MainCamera { get; private set; }

    public BaseInputController inputController;

    public float movingSpeed;
    public float defaultLerpValue;
    public float zoomSpeed;
    /// <summary>
    /// initialOrthographicSize is applied, clamped, in Awake; the plain min and max bound mouse and
    /// scripted zoom, while the Touch pair bounds pinch zoom only.
    /// </summary>
    public float initialOrthographicSize;
    public float minOrthographicSize;
    public float maxOrthographicSize;
    /// <summary>
    /// Size that corresponds to a zoom factor of 1 in ZoomCamera and ZoomCameraImmediately.
    /// </summary>
    public float defaultOrthographicSize;
    public float minOrthographicSizeTouch;
    public float maxOrthographicSizeTouch;

    /// <summary>
    /// World area the view may show; RecalculateCameraRectLimits shrinks it by half the view on
    /// each side to get the range for the camera centre.
    /// </summary>
    [FormerlySerializedAs("maxCameraPositon")]
    public Rect cameraVisibleRect;
    /// <summary>
    /// Extra distance the target may pass the limits while a drag is held; once _drag is false,
    /// ClampTargetPosition pulls it back and the easing springs the camera inside.
    /// </summary>
    public float maxToleranceForCameraMovement;
    /// <summary>
    /// Below this gap, zoom and movement count as finished and the per-frame Lerp stops.
    /// </summary>
    public float epsilon;

    /// <summary>
    /// While true, input is ignored and drag and pinch state is cleared, but LateUpdate still eases
    /// toward the current targets and follows a transform; FixedUpdate stops clamping.
    /// </summary>
    public bool IsFreezed
    {
        get; set;
    }
    public bool IsMovingToTarget
    {
        get; private set;
    }
    public bool IsZooming
    {
        get; private set;
    }
    public CommandPriority MinCommandPriority
    {
        get; set;
    }

    //Move
    private bool _drag;

    //Lerp
    private float _lerpValue;
    private Vector2 _targetPosition;
    /// <summary>
    /// Captured when a drag starts; later frames offset from this pair instead of summing per-frame
    /// deltas, so rounding does not build up.
    /// </summary>
    private Vector2 _initialTouchPosition;
    private Vector2 _initialCameraPosition;

    //Zoom
    private bool _zoomingByTouch;
    /// <summary>
    /// Written by mouse input and zoom calls and eased toward in LateUpdate, except during a pinch,
    /// when ChangeOrthographicSizeByMultiTouch drives the size itself.
    /// </summary>
    private float _targetOrthograpicSize;

    //Pinch
    private float _initialOrthograpicSize;
    private float _initialTouchDistance;

    /// <summary>
    /// Pinch midpoint and the world point under it at pinch start, used to keep that world point
    /// under the fingers while zooming.
    /// </summary>
    private Vector2 _initialMidPointScreen;
    private Vector2 _initialWorldPointBeforeZoom;

    /// <summary>
    /// Read once in Awake, so the limits keep using the start resolution.
    /// </summary>
    private float _ascpectRatio;

    /// <summary>
    /// Allowed range for the camera centre, rebuilt whenever the orthographic size changes.
    /// </summary>
    private Rect _currentCameraRectLimits;

    public Vector3 _targetForward;
    /// <summary>
    /// Plane with normal Vector3.forward through the start position; world targets are projected
    /// onto it to get camera x and y.
    /// </summary>
    private Plane _cameraPlane;

    /// <summary>
    /// While set and the target is not null, LateUpdate overwrites _targetPosition every frame with
    /// the target's projection.
    /// </summary>
    public bool _followTransform;
    public Transform _targetTransform;

    private GraphicRaycaster _graphicRaycaster;

    /// <summary>
    /// Reused by CheckUIRaycast so a UI hit test allocates neither a list nor event data.
    /// </summary>
    private List<RaycastResult> _cachedList = new List<RaycastResult>();
    /// <summary>
    /// fingerId of last frame's single touch, or -1; a different finger restarts the drag so the
    /// camera does not jump to the new finger.
    /// </summary>
    private int _lastFingerId = -1;
    private readonly PointerEventData _cashedPointerEventData = new PointerEventData(null);

    public void MoveCameraToPosition(Vector2 worldPosition, CommandPriority commandPriority = CommandPriority.Default)
    {
        MoveCameraToPosition(worldPosition, defaultLerpValue, commandPriority);
    }

    /// <summary>
    /// Only stores the target and rate; LateUpdate does the movement. The target is clamped now and
    /// again every FixedUpdate.
    /// </summary>
    public void MoveCameraToPosition(Vector2 worldPosition, float lerpValue, CommandPriority commandPriority = CommandPriority.Default)
    {
        if (!IsCommandValid(commandPriority))
        {
            return;
        }

        _targetPosition = worldPosition;
        _lerpValue = lerpValue;

        ClampTargetPosition();
    }

    /// <summary>
    /// Casts from the world point back along the camera forward onto the camera plane; when
    /// Plane.Raycast finds no hit ahead of the point, nothing moves and an error is logged.
    /// </summary>
    public void MoveCameraByTargetPosition(Vector3 targetPosition, float lerpValue, CommandPriority commandPriority = CommandPriority.Default)
    {
        if (!IsCommandValid(commandPriority))
        {
            return;
        }

        Vector2 cameraPosition;
        if (GetPointOnCameraPlane(targetPosition, out cameraPosition))
        {
            // This reset uses the command's priority, so an accepted move also clears the old
            // follow target before the next LateUpdate.
            ResetTargetTransform(commandPriority);

            MoveCameraToPosition(cameraPosition, lerpValue, commandPriority);
        }
        else
        {
            Debug.LogError("Wrong targetPosition");
        }
    }

    /// <summary>
    /// MoveCameraToPosition does not clear following, so its target is overwritten in the next
    /// LateUpdate; ResetTargetTransform or MoveCameraByTargetPosition end it.
    /// </summary>
    public void SetTargetTransform(Transform targetTransform, float lerpValue, CommandPriority commandPriority = CommandPriority.Default)
    {
        if (!IsCommandValid(commandPriority))
        {
            return;
        }

        _lerpValue = lerpValue;
        _followTransform = true;
        _targetTransform = targetTransform;
    }

    /// <summary>
    /// value is a factor against defaultOrthographicSize: with default 10, value 2 gives size 5
    /// (closer) and 0.5 gives 20, before clamping. No priority check applies, and LateUpdate eases
    /// toward it.
    /// </summary>
    public void ZoomCamera(float value)
    {
        _zoomingByTouch = false;
        _targetOrthograpicSize = ClampCameraOrtographicZoom(defaultOrthographicSize / value);
    }

    /// <summary>
    /// Applies the size at once and rebuilds the limits so the next clamp uses the new view
    /// extents.
    /// </summary>
    public void ZoomCameraImmediately(float value)
    {
        _zoomingByTouch = false;
        _targetOrthograpicSize = ClampCameraOrtographicZoom(defaultOrthographicSize / value);
        MainCamera.orthographicSize = _targetOrthograpicSize;
        RecalculateCameraRectLimits();
    }

    public void ResetTargetTransform(CommandPriority commandPriority = CommandPriority.Default)
    {
        if (!IsCommandValid(commandPriority))
        {
            return;
        }

        _followTransform = false;
        _targetTransform = null;
    }

    public float GetDistanceToTargetPosition()
    {
        return Vector2.Distance(transform.position, _targetPosition);
    }

    /// <summary>
    /// Size is set before RecalculateCameraRectLimits because the limits depend on it;
    /// _targetPosition starts at the current position so nothing moves until a command arrives.
    /// </summary>
    private void Awake()
    {
        MainCamera = GetComponent<Camera>();
        _ascpectRatio = (float)Screen.width / Screen.height;
        _targetPosition = transform.position;
        _targetOrthograpicSize = ClampCameraOrtographicZoom(initialOrthographicSize);
        MainCamera.orthographicSize = _targetOrthograpicSize;
        _lerpValue = defaultLerpValue;
        _targetForward = transform.rotation * Vector3.forward;

        _cameraPlane = new Plane(Vector3.forward, transform.position);

        RecalculateCameraRectLimits();

        // First GraphicRaycaster found; with none, CheckUIRaycast reports no hits and UI never
        // blocks input.
        _graphicRaycaster = FindObjectOfType<GraphicRaycaster>();
    }

    /// <summary>
    /// Also clamps targets written without a clamp, such as a followed transform's projection, and
    /// pulls an overshot drag target back once the drag ends.
    /// </summary>
    private void FixedUpdate()
    {
        if (IsFreezed)
        {
            return;
        }

        ClampTargetPosition();
    }

    private void LateUpdate()
    {
        //PROCESS INPUT
        if (!IsFreezed)
        {
            // One finger drags, two fingers pinch, three or more cancel both gestures.
            if (Input.touchCount > 0)
            {
                if (Input.touchCount == 1)
                {
                    ProcessSingleTouch(Input.GetTouch(0));
                }
                else if (Input.touchCount == 2)
                {
                    ProcessDoubleTouch(Input.GetTouch(0), Input.GetTouch(1));
                }
                else
                {
                    _zoomingByTouch = false;
                    _drag = false;
                }

                _lastFingerId = Input.touchCount == 1 ? Input.GetTouch(0).fingerId : -1;
            }
            else
            {
                // The mouse path runs only when no touch is present.
                if (Input.GetMouseButton(0))
                {
                    DragCamera(Input.mousePosition);
                }
                else
                {
                    _drag = false;
                }

                // Values added here are not clamped yet; the easing block below clamps them.
                bool canUseMouseScroll = !CheckUIRaycast(Input.mousePosition);
                if (inputController.ZoomOut && canUseMouseScroll)
                {
                    // A larger orthographic size shows more of the world, so zooming out adds.
                    _targetOrthograpicSize += zoomSpeed;
                }

                if (inputController.ZoomIn && canUseMouseScroll)
                {
                    _targetOrthograpicSize -= zoomSpeed;
                }
            }
        }
        else
        {
            _zoomingByTouch = false;
            _drag = false;
        }

        // During a pinch the size is driven by ProcessDoubleTouch, so this easing is skipped and
        // IsZooming keeps its last value.
        if (!_zoomingByTouch)
        {
            float distance = Mathf.Abs(_targetOrthograpicSize - MainCamera.orthographicSize);
            IsZooming = distance > epsilon;
            if (IsZooming)
            {
                _targetOrthograpicSize = ClampCameraOrtographicZoom(_targetOrthograpicSize);
                MainCamera.orthographicSize = Mathf.Lerp(MainCamera.orthographicSize, _targetOrthograpicSize, zoomLerpValue * Time.deltaTime);
                RecalculateCameraRectLimits();
            }
        }

        Vector2 cameraPosition;
        if (_followTransform && _targetTransform != null && GetPointOnCameraPlane(_targetTransform.position, out cameraPosition))
        {
            _targetPosition = cameraPosition;
        }

        float dist = GetDistanceToTargetPosition();
        IsMovingToTarget = dist > epsilon;
        if (IsMovingToTarget)
        {
            // Exponential easing: with _lerpValue 5 at 60 fps each frame covers about 8% of the
            // remaining distance; z is kept.
            Vector2 cameraPos = Vector2.Lerp(transform.position, _targetPosition, _lerpValue * Time.deltaTime);
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }
    }

    private float ClampCameraOrtographicZoom(float value)
    {
        value = Mathf.Clamp(value, minOrthographicSize, maxOrthographicSize);
        return value;
    }

    private void ProcessSingleTouch(Touch touch0)
    {
        _zoomingByTouch = false;
        // A new touch or a different finger resets the drag so the start point belongs to this
        // finger.
        if (_lastFingerId != touch0.fingerId || IsTouchBegan(touch0))
        {
            _drag = false;
        }

        if (IsTouching(touch0))
        {
            DragCamera(touch0.position);
        }
    }

    /// <summary>
    /// The first call records a start point only when it is not over UI, and otherwise retries next
    /// frame. Later calls convert both screen points with the same camera, so the delta does not
    /// depend on where the camera is, and subtracting it makes the world under the pointer follow
    /// it.
    /// </summary>
    private void DragCamera(Vector2 point)
    {
        if (!_drag)
        {
            // Mouse positions can fall outside the window; the clamped point is used only for the
            // UI test and the raw point is stored.
            Vector2 clampPos = ClampMousePositionByGameView(point);
            var isUiHit = CheckUIRaycast(clampPos);

            if (!isUiHit)
            {
                _initialTouchPosition = point;
                _initialCameraPosition = MainCamera.transform.position;
                _drag = true;
            }
        }
        else
        {
            Vector2 delta = MainCamera.ScreenToWorldPoint(point) - MainCamera.ScreenToWorldPoint(_initialTouchPosition);
            Vector3 targetPosition = _initialCameraPosition;
            targetPosition.x -= delta.x;
            targetPosition.y -= delta.y;
            MoveCameraToPosition(targetPosition, CommandPriority.Drag);
        }
    }

    private Vector2 ClampMousePositionByGameView(Vector2 pos)
    {
        Vector2 clampPos = new Vector2(pos.x, pos.y);
        clampPos.x = Mathf.Clamp(clampPos.x, 0, Screen.width);
        clampPos.y = Mathf.Clamp(clampPos.y, 0, Screen.height);
        return clampPos;
    }

    private void ProcessDoubleTouch(Touch touch0, Touch touch1)
    {
        _drag = false;
        if (!_zoomingByTouch)
        {
            var isUi0 = CheckUIRaycast(touch0.position);
            var isUi1 = CheckUIRaycast(touch1.position);
            // The pinch starts unless both fingers are over UI; the first frame only records the
            // start values.
            if (!isUi0 || !isUi1)
            {
                Vector2 a = touch0.position;
                Vector2 b = touch1.position;
                _initialOrthograpicSize = MainCamera.orthographicSize;
                _initialTouchDistance = Vector2.Distance(a, b);
                _initialMidPointScreen = (touch0.position + touch1.position) * 0.5f;
                _initialWorldPointBeforeZoom = MainCamera.ScreenToWorldPoint(_initialMidPointScreen);
                _zoomingByTouch = true;
            }
        }
        else
        {
            float currentDistance = Vector2.Distance(touch0.position, touch1.position);
            // Fingers moving from 200 to 400 pixels apart give 0.5, halving the start size, which
            // zooms in.
            float scale = GetScaleFactor(currentDistance);

            Vector2 currentMidPointScreen = (touch0.position + touch1.position) * 0.5f;
            ChangeOrthographicSizeByMultiTouch(_initialOrthograpicSize * scale);

            // The world point now under the original midpoint; its offset from the start point is
            // the shift the zoom caused, which the target subtracts out to keep the pinch centre
            // fixed.
            Vector2 currentWorldPointAfterZoom = MainCamera.ScreenToWorldPoint(_initialMidPointScreen);
            Vector2 deltaDueToZoom = _initialWorldPointBeforeZoom - currentWorldPointAfterZoom;

            Vector2 deltaByDrag = MainCamera.ScreenToWorldPoint(currentMidPointScreen) - MainCamera.ScreenToWorldPoint(_initialMidPointScreen);
            Vector3 targetPosition = _initialCameraPosition;
            targetPosition.x -= deltaByDrag.x - deltaDueToZoom.x;
            targetPosition.y -= deltaByDrag.y - deltaDueToZoom.y;

            // Issued at Drag priority, so a MinCommandPriority of High blocks pinch panning while
            // the size still changes.
            MoveCameraToPosition(targetPosition, CommandPriority.Drag);
        }
    }

    /// <summary>
    /// Clamped to the touch bounds and eased rather than set, so the size lags the fingers
    /// slightly.
    /// </summary>
    private void ChangeOrthographicSizeByMultiTouch(float orthographicSize)
    {
        _targetOrthograpicSize = orthographicSize;

        _targetOrthograpicSize = Mathf.Clamp(_targetOrthograpicSize, minOrthographicSizeTouch, maxOrthographicSizeTouch);
        MainCamera.orthographicSize = Mathf.Lerp(MainCamera.orthographicSize, _targetOrthograpicSize, zoomLerpValue * Time.deltaTime);
        RecalculateCameraRectLimits();
    }

    private void ClampTargetPosition()
    {
        if (_drag)
        {
            _targetPosition.x = Mathf.Clamp(_targetPosition.x, _currentCameraRectLimits.xMin - maxToleranceForCameraMovement, _currentCameraRectLimits.xMax + maxToleranceForCameraMovement);
            _targetPosition.y = Mathf.Clamp(_targetPosition.y, _currentCameraRectLimits.yMin - maxToleranceForCameraMovement, _currentCameraRectLimits.yMax + maxToleranceForCameraMovement);
        }
        else
        {
            _targetPosition.x = Mathf.Clamp(_targetPosition.x, _currentCameraRectLimits.xMin, _currentCameraRectLimits.xMax);
            _targetPosition.y = Mathf.Clamp(_targetPosition.y, _currentCameraRectLimits.yMin, _currentCameraRectLimits.yMax);
        }
    }

    private void RecalculateCameraRectLimits()
    {
        // Half extents of the view: with size 10 and aspect 1.5, a rect at (0,0) of 100×60 gives
        // limits from (15,10) to (85,50).
        Vector2 cameraDelta = new Vector2(MainCamera.orthographicSize * _ascpectRatio, MainCamera.orthographicSize);
        _currentCameraRectLimits = new Rect(cameraVisibleRect.position + cameraDelta, cameraVisibleRect.size - cameraDelta * 2.0f);
    }

    /// <summary>
    /// A zero distance returns 1, keeping the start size instead of producing zero or infinity.
    /// </summary>
    private float GetScaleFactor(float currentDistance)
    {
        if (_initialTouchDistance == 0 || currentDistance == 0)
        {
            return 1;
        }

        return _initialTouchDistance / currentDistance;
    }

    private bool IsTouchBegan(Touch touch)
    {
        return touch.phase == TouchPhase.Began;
    }

    private bool IsTouching(Touch touch)
    {
        // Ended and Canceled touches do not drag.
        return touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
    }

    /// <summary>
    /// Returns where the camera is heading, not where it is now; z is 0.
    /// </summary>
    public Vector3 GetPosition()
    {
        return _targetPosition;
    }

    private bool GetPointOnCameraPlane(Vector3 targetPosition, out Vector2 cameraPosition)
    {
        float rayDist;
        Ray pickRay = new Ray(targetPosition, -_targetForward);

        if (_cameraPlane.Raycast(pickRay, out rayDist))
        {
            Vector3 pickPoint = pickRay.GetPoint(rayDist);
            cameraPosition = pickPoint;
            return true;
        }

        cameraPosition = Vector2.zero;
        return false;
    }

    /// <summary>
    /// Any hit from the raycaster counts, whichever element it is.
    /// </summary>
    private bool CheckUIRaycast(Vector2 screenPoint)
    {
        if (_graphicRaycaster == null)
        {
            return false;
        }

        _cashedPointerEventData.position = screenPoint;
        _cachedList.Clear();
        _graphicRaycaster.Raycast(_cashedPointerEventData, _cachedList);

        bool hit = _cachedList.Count > 0;
        return hit;
    }

    private bool IsCommandValid(CommandPriority commandPriority)
    {
        return commandPriority >= MinCommandPriority;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 0.25F);
        Gizmos.DrawCube(cameraVisibleRect.center, cameraVisibleRect.size);
        Gizmos.DrawCube(_currentCameraRectLimits.center, _currentCameraRectLimits.size);
    }
}
