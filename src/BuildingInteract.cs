/*
 * Handles taps and long presses on a building: a tap plays the click animation, forwards the click
 * to the building and queues the first action for a character looked up by a fixed name; a long
 * press on a customizable building shows a press arrow and, once held long enough, opens
 * customization.
 */
using Assets.Scripts.Cutscene;
using CharacterSystem;
using UnityEngine;
using UnityEngine.EventSystems;

public class BuildingInteract : InteractableObject3D
{
  public BuildingGameObject targetBuilding;
  public BuildingAnimation buildingAnimation;

  public BuildingActionData[] actionData;
  public Transform arrowIconAttachPoint;


  public override void OnClick(PointerEventData eventData)
  {
    base.OnClick(eventData);
    if (buildingAnimation != null)
    {
      buildingAnimation.AnimateClick();
    }

    if (targetBuilding != null)
    {
      targetBuilding.OnBuildingClick(eventData);
    }

    // Only the first action entry is queued, and only if that character exists.
    if (actionData.Length > 0)
    {
      BaseCharacter alice = MonoSingleton<GameController>.Instance.GetCharacterByName("Alice");
      if (alice) alice.CharacterAI.AddBuildingActionStage(actionData[0]);
    }
  }

  public override void OnPress(PointerEventData eventData, float pressDuration)
  {
    base.OnPress(eventData, pressDuration);

    // Presses are ignored while the action manager is running or the pointer is dragging.
    if (MonoSingleton<ActionManager>.Instance.IsRunning) return;

    if (targetBuilding == null) return;
    if (eventData.dragging) return;

    if (targetBuilding.Parent != null && targetBuilding.Parent.IsCustomizable())
    {
      // The longer threshold is checked first so a press past both opens customization instead of
      // showing the arrow again.
      if (pressDuration > Constants.BUILDING_END_PRESS_DURATION)
      {
        UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        window.iconsContainer.HidePressArrow(this);

        targetBuilding.Parent.StartBuildingCustomize();
      }
      else if (pressDuration > Constants.BUILDING_START_PRESS_DURATION)
      {
        UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        window.iconsContainer.ShowPressArrow(this);
      }
    }
  }

  /// <summary>
  /// Releasing the press hides the arrow when the building is customizable.
  /// </summary>
  public override void OnBreakPress(PointerEventData eventData)
  {
    base.OnBreakPress(eventData);

    if (targetBuilding == null) return;

    if (targetBuilding.Parent != null && targetBuilding.Parent.IsCustomizable())
    {
      UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
      window.iconsContainer.HidePressArrow(this);
    }
  }
}
