/*
 * Plays named DOTween animations across several target objects. Awake caches every
 * DOTweenAnimation found on the targets. PlayAnimation restarts, including start delays, all
 * tweens with the given id on each target. The playing check only looks at the cached components
 * whose id matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UITweenElementAnimation : MonoBehaviour
{
    public GameObject[] goTargets;
    public string animName;

    private List<DOTweenAnimation> _tweenAnimations = new List<DOTweenAnimation>();

    private void Awake()
    {
        // Only components present when Awake runs are cached. Ones added later are ignored by
        // IsAnimationPlaying.
        ForEachTarget(x => _tweenAnimations.AddRange(x.GetComponents<DOTweenAnimation>()));
    }

    public void PlayAnimation(string animName)
    {
        ForEachTarget(x => DOTween.Restart(x, animName, true));
    }

    public bool IsAnimationPlaying(string animName)
    {
        // Matching is by exact, case-sensitive id, and a tween counts only while it is actively
        // playing.
        return _tweenAnimations.Any(x => animName.Equals(x.id) && x.tween.IsPlaying());
    }

    private void ForEachTarget(Action<GameObject> action)
    {
        for (int i = 0; i < goTargets.Length; i++)
        {
            action(goTargets[i]);
        }
    }
}
