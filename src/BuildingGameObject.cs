/*
 * Scene-side view of a Building: it shows the skin child whose name matches the model's skin,
 * forwards pointer events back to the model, plays matching transition components and keeps the
 * building's UI icon in sync. The model must be assigned through Parent, as Building.SetGameObject
 * does, before UpdateSkin or UpdateIcon run, since both read Parent.CurrentState.
 */
using Assets.Scripts.Cutscene;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BuildingGameObject : MonoBehaviour
{
  public string buildingName;
  public GameObject[] buildingSkins;
  public Transform iconAttachPoint;
  public GameObject[] goTransitions;

  private bool _showIcons;

  private Building _parent;
  public Building Parent
  {
    get { return _parent; }
    set
    {
      _parent = value;
      // Icons are shown only when an icon attach point is assigned; Unity's object-to-bool
      // conversion gives false for a missing or destroyed transform.
      _showIcons = iconAttachPoint;
    }
  }

  public UIBuildingIconsContainer IconsContainer
  {
    get { return UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").iconsContainer; }
  }

  /// <summary>
  /// Moves the camera toward the icon attach point at default priority; without one, it logs an
  /// error and leaves the camera alone.
  /// </summary>
  public void AimCamera()
  {
    CameraController cameraController = FindObjectOfType<CameraController>();

    if (iconAttachPoint == null)
    {
      Debug.LogErrorFormat("IconAttachPoint is null in building object: {0}", buildingName);
      return;
    }

    cameraController.MoveCameraByTargetPosition(iconAttachPoint.position,
        cameraController.defaultLerpValue, CameraController.CommandPriority.Default);
  }

  public void OnBuildingPress(PointerEventData e)
  {
    if (Parent != null)
    {
      Parent.StartBuildingCustomize();
    }
  }

  public void OnBuildingClick(PointerEventData e)
  {
    if (Parent != null)
    {
      Parent.OnBuildingClick();
    }
  }

  /// <summary>
  /// Activates the child whose name equals skinName and deactivates the rest, so an unmatched name
  /// hides every skin; the active child's state sub-objects are then set from the building's state.
  /// </summary>
  public void UpdateSkin(string skinName, BuildingTransitionType transitionType)
  {
    foreach (GameObject skinGO in buildingSkins)
    {
      bool active = skinName.Equals(skinGO.name);
      skinGO.SetActive(active);
      if (active)
      {
        BuildingSkinGameObject skinGoScript = skinGO.GetComponent<BuildingSkinGameObject>();
        if (skinGoScript != null)
        {
          skinGoScript.UpdateByState(Parent.CurrentState);
        }
      }
    }

    if (transitionType != BuildingTransitionType.None)
    {
      AnimateBuildingTransition(transitionType, Parent.CurrentState, skinName);
    }

    if (_showIcons)
    {
      UpdateIcon();
    }
  }

  /// <summary>
  /// Building and WaitingForButton get their matching icon; any other state removes the icon.
  /// </summary>
  public void UpdateIcon()
  {
    switch (Parent.CurrentState)
    {
      case Building.State.WaitingForButton:
        IconsContainer.AddBuildingIcon(Parent, BuildingIconType.WaitingForButton);
        break;
      case Building.State.Building:
        IconsContainer.AddBuildingIcon(Parent, BuildingIconType.BuildingState);
        break;
      default:
        IconsContainer.RemoveBuildingIcon(Parent);
        break;
    }
  }

  /// <summary>
  /// Each transition component on each non-null transition object is asked whether it matches this
  /// type, state and skin, and every match plays; null entries are skipped.
  /// </summary>
  private void AnimateBuildingTransition(BuildingTransitionType transitionType, Building.State newState, string newSkin)
  {
    if (ResourceManager.GetGeneralSettings().DebugMode)
    {
      Debug.Log(string.Format("ANIMATE BUILDING TRANSITION {0} {1} {2} {3}", buildingName, newState, newSkin, transitionType));
    }

    for (int i = 0; i < goTransitions.Length; i++)
    {
      if (goTransitions[i] == null)
      {

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
          Debug.Log(string.Format("ANIMATE BUILDING TRANSITION {0} NULL", buildingName));
        }
        continue;
      }
      BuildingTransitionAnimation[] animationScripts = goTransitions[i].GetComponents<BuildingTransitionAnimation>();

      foreach (BuildingTransitionAnimation animScript in animationScripts)
      {
        if (animScript.ShouldPlay(transitionType, newState, newSkin))
        {
          animScript.PlayAnimation();
        }
      }
    }
  }
}
