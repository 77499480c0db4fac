/*
 * Abstract show and hide contract for an animated RectTransform, plus a query telling whether its
 * animation is still running.
 */
using UnityEngine;

public abstract class UIElementBaseAnimation : MonoBehaviour
{
    public RectTransform TargetElement;

    public abstract void ShowElement(UIAnimationMode mode = UIAnimationMode.Default);
    public abstract void HideElement(UIAnimationMode mode = UIAnimationMode.Default);
    public abstract bool IsAnimationPlaying();
}
