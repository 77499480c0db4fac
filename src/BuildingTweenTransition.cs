/*
 * Transition that activates its object and restarts its DOTween tweens with id startId, or "start"
 * when that is empty.
 */
using DG.Tweening;
using UnityEngine;

public class BuildingTweenTransition : BuildingTransitionAnimation
{
    public string startId;

    public override void PlayAnimation()
    {
        gameObject.SetActive(true);
        DOTween.Restart(gameObject, !string.IsNullOrEmpty(startId) ? startId : "start");
    }
}
