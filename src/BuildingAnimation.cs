/*
 * Base component for a building's click animation; the default AnimateClick does nothing.
 */
using UnityEngine;

public class BuildingAnimation : MonoBehaviour
{
  public virtual void AnimateClick()
  {
  }
}
