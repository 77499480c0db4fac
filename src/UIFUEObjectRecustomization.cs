/*
 * Tutorial step that moves the camera to a set target at FUE priority, raises the camera's minimum
 * command priority to FUE, and attaches the bench element to a world position. Update closes the
 * tutorial and restores default camera priority when a left click hits any UI graphic or when the
 * customize building window is no longer completely closed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFUEObjectRecustomization : UIFUEObject
{
    public UIMapAttachedElement benchAttach;
    public Vector3 cameraTarget;
    public Vector3 worldPosition;
    private GraphicRaycaster _graphicRaycaster;
    private UICustomizeBuildingWindow _customizeBuildingWindow;
    private CameraController _cameraController;
    private readonly List<RaycastResult> _cachedList = new List<RaycastResult>();

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        _cameraController = FindObjectOfType<CameraController>();
        _cameraController.MoveCameraByTargetPosition(cameraTarget, _cameraController.defaultLerpValue, CameraController.CommandPriority.FUE);
        _cameraController.MinCommandPriority = CameraController.CommandPriority.FUE;
        benchAttach.enabled = true;
        benchAttach.SetTarget(null, worldPosition);
        _graphicRaycaster = FindObjectOfType<GraphicRaycaster>();
        _customizeBuildingWindow = UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding");
    }

    private void Update()
    {
        // && binds before ||, so the window check alone is enough to close; disabling the
        // component keeps Update from closing a second time.
        if (Input.GetMouseButtonDown(0) && CheckUIRaycast(Input.mousePosition) || !_customizeBuildingWindow.IsWindowCompletelyClosed())
        {
            enabled = false;
            _fueWindow.CloseWindow();
            _cameraController.MinCommandPriority = CameraController.CommandPriority.Default;
        }
    }

    private bool CheckUIRaycast(Vector2 screenPoint)
    {
        if (_graphicRaycaster == null)
        {
            return false;
        }
        PointerEventData eventData = new PointerEventData(null);
        eventData.position = screenPoint;
        // The reused list is cleared first, so only hits from this raycast count.
        _cachedList.Clear();
        _graphicRaycaster.Raycast(eventData, _cachedList);
        return _cachedList.Any();
    }
}
