/*
 * Slides a RectTransform between fromPosition, the shown spot, and toPosition, the hidden spot.
 * Awake overwrites one end with the element's current anchored position, chosen by isElementShown.
 * Each show or hide picks a mode: Default tweens from wherever the element is, Force first snaps
 * to the opposite end and then tweens, and Immediate just sets the position.
 */
using DG.Tweening;
using UnityEngine;

public class UITweenMoveAnimation : UIElementBaseAnimation
{
	public bool isElementShown = true;
	public float duration;
	public Vector2 fromPosition;
	public Vector2 toPosition;
    public bool useSnapping;

	private Tween _lastTween;

    private void Awake()
    {
        // If the element starts at (0, 0) and is marked shown, fromPosition becomes (0, 0) and the
        // inspector value is replaced. toPosition, such as (0, -300), stays as set.
        if (isElementShown)
        {
            fromPosition = TargetElement.anchoredPosition;
        }
        else
        {
            toPosition = TargetElement.anchoredPosition;
        }
    }

	public override void HideElement(UIAnimationMode mode = UIAnimationMode.Default)
	{
		switch (mode)
		{
			case UIAnimationMode.Default:
			{
                _lastTween = TargetElement.DOAnchorPos(toPosition, duration, useSnapping);
			}
			break;

			case UIAnimationMode.Force:
			{
				// Snapping to the shown spot first makes the slide always run its full path and
				// duration, even mid-tween.
				TargetElement.anchoredPosition = fromPosition;
                _lastTween = TargetElement.DOAnchorPos(toPosition, duration, useSnapping);
			}
			break;

			case UIAnimationMode.Immediate:
			{
				// No tween is created here, so _lastTween still refers to any earlier tween.
				TargetElement.anchoredPosition = toPosition;
			}
			break;
		}

		// The state flag is set after any mode, including one the switch does not handle, which
		// moves nothing.
		isElementShown = false;
	}

	public override void ShowElement(UIAnimationMode mode = UIAnimationMode.Default)
	{
		switch (mode)
		{
			case UIAnimationMode.Default:
			{
                _lastTween = TargetElement.DOAnchorPos(fromPosition, duration, useSnapping);
			}
			break;

			case UIAnimationMode.Force:
			{
				TargetElement.anchoredPosition = toPosition;
                // Snapping to the hidden spot first gives a full-length slide in.
                _lastTween = TargetElement.DOAnchorPos(fromPosition, duration, useSnapping);
			}
			break;

			case UIAnimationMode.Immediate:
			{
				TargetElement.anchoredPosition = fromPosition;
			}
			break;
		}

		isElementShown = true;
	}

	public override bool IsAnimationPlaying()
	{
		// False before the first tween has been created.
		return _lastTween != null && _lastTween.IsPlaying();
	}
}
