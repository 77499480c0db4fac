/*
 * Keeps a UI element over a point on the map every frame. The target's world position plus the
 * offset is used, or the offset alone as a world position when no target is set. That point is
 * projected through the main camera, scaled into the parent rect, and optionally clamped inside a
 * border rect. Subclasses can extend UpdateState, which Update calls each frame.
 */
using UnityEngine;

public class UIMapAttachedElement : MonoBehaviour
{
    public RectTransform parentRectTransform;
    public RectTransform bordersRectTransform;
    public RectTransform elementRectTransform;

    private bool _useBordersRect;
    public CameraController _cachedCameraController;
    private Transform _targetTransform;
    private Vector3 _offset;

    void Awake()
    {
        _cachedCameraController = FindObjectOfType<CameraController>();
        // Unity's object-to-bool conversion records whether a borders rect was assigned, and this
        // is checked only once here.
        _useBordersRect = bordersRectTransform;
    }

    public void SetTarget(Transform targetTransform, Vector3 offset = new Vector3())
    {
        _targetTransform = targetTransform;
        _offset = offset;
    }

    protected Vector3 GetMapPosition()
    {
        return _targetTransform == null ? _offset : _targetTransform.position + _offset;
    }

    protected virtual void UpdateState()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (_cachedCameraController == null || _cachedCameraController.MainCamera == null)
        {
            return;
        }

        Vector3 screenPos = _cachedCameraController.MainCamera.WorldToScreenPoint(GetMapPosition());
        RectTransform rectTransform = transform as RectTransform;
        Rect parentRect = parentRectTransform.rect;
        
        if (rectTransform != null)
        {
            // Screen pixels are scaled to parent units, so with a parent 1080 wide on a 1920-pixel
            // screen, a point at x 960 lands at 540.
            rectTransform.anchoredPosition = new Vector2(parentRect.width * screenPos.x / Screen.width,
                                                         parentRect.height * screenPos.y / Screen.height);
            if (_useBordersRect)
            {
                Rect rectBorders = bordersRectTransform.rect;
                Rect elementRect = elementRectTransform.rect;
                // The element's own width and height are subtracted from the upper bounds so its
                // far edges stay inside the borders.
                float x = Mathf.Clamp(rectTransform.anchoredPosition.x, bordersRectTransform.offsetMin.x, rectBorders.width + bordersRectTransform.offsetMax.x - elementRect.width);
                float y = Mathf.Clamp(rectTransform.anchoredPosition.y, bordersRectTransform.offsetMin.y, bordersRectTransform.offsetMin.y + rectBorders.height - elementRect.height);
                rectTransform.anchoredPosition = new Vector2(x, y);
            }
        }
    }

    public virtual void Update()
    {
        UpdateState();
    }
}
