/*
 * Opens and closes a window by restarting DOTween animations with the ids "open" and "close" on
 * each target, including their start delays, and plays the matching sound. Awake caches the
 * targets' DOTweenAnimation components, and the playing and stop queries use that cache.
 * HideImmediately jumps close tweens to their end with callbacks. StopAnimation completes running
 * tweens without firing callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UITweenWindowAnimation : UIBaseWindowAnimation
{
	public GameObject[] goTargets;

	private List<DOTweenAnimation> _tweenAnimations = new List<DOTweenAnimation>();

	private void Awake()
	{
		ForEachTarget(x => _tweenAnimations.AddRange(x.GetComponents<DOTweenAnimation>()));
	}

	public override bool IsAnimationPlaying()
	{
		// True while any cached tween on any target is playing, whatever its id.
		return _tweenAnimations.Any(x => x.tween.IsPlaying());
	}

	const string OPEN_ANIMATION_NAME = "open";
	public override void PlayOpenAnimation()
	{
		ForEachTarget(x => DOTween.Restart(x, OPEN_ANIMATION_NAME, true));
		PlayOpenAudio();
	}

	const string CLOSE_ANIMATION_NAME = "close";
	public override void PlayCloseAnimation()
	{
		ForEachTarget(x => DOTween.Restart(x, CLOSE_ANIMATION_NAME, true));
		PlayCloseAudio();
	}

	public override void UpdateAnimation()
	{

	}

	public override void HideImmediately()
	{
		ForEachTarget(x => CompleteAllCloseTweeners(x));
	}

	private void CompleteAllCloseTweeners(GameObject go)
	{
		// Components are read fresh from the target here rather than taken from the cache built in
		// Awake.
		var tweenAnimations = go.GetComponents<DOTweenAnimation>();
		foreach (var t in tweenAnimations)
		{
			if (CLOSE_ANIMATION_NAME.Equals(t.id))
			{
				// Completing with callbacks fires the close tween's completion handlers as if it
				// had finished normally.
				t.tween.Complete(true);
			}
		}
	}

	private void ForEachTarget(Action<GameObject> action)
	{
		for (int i = 0; i < goTargets.Length; i++)
		{
			action(goTargets[i]);
		}
	}

    public override void StopAnimation()
    {
        // Where is evaluated lazily, one element at a time, as the foreach runs.
        var tweeners = _tweenAnimations.Where(x => x.tween.IsPlaying());

        foreach (var tweener in tweeners)
        {
            // Passing false jumps each tween to its end without firing its completion callbacks.
            tweener.tween.Complete(false);
        }
    }
}
