/*
 * Base for transition effects on a building's transition objects; BuildingGameObject plays one
 * only when ShouldPlay matches.
 */
using UnityEngine;

public abstract class BuildingTransitionAnimation : MonoBehaviour
{
  public BuildingTransitionType targetType;
  public Building.State targetState;
  public string targetSkinName;

  /// <summary>
  /// Type and state must match; an empty target skin matches any skin.
  /// </summary>
  public bool ShouldPlay(BuildingTransitionType type, Building.State newState, string newSkinName)
  {
    if (targetType != type) return false;
    if (targetState != newState) return false;
    return string.IsNullOrEmpty(targetSkinName) || targetSkinName.Equals(newSkinName);
  }

  public abstract void PlayAnimation();
}
