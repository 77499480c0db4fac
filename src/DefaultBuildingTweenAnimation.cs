/*
 * Click animation that squashes animRoot vertically and springs it back in a DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;

public class DefaultBuildingTweenAnimation : BuildingAnimation
{
    public Transform animRoot;
    public float animDuration = 0.15f;
    public float minScale = 0.94f;

    private float _endAnimTime;
    private Transform _transform;

    public void Start()
    {
        DOTween.Init();
        _transform = transform;
    }

    public override void AnimateClick()
    {
        // Clicks are ignored until the previous squash ends: with animDuration 0.15 the next may
        // start 0.3 s later, and minScale 0.94 takes a y scale of 1 to 0.94 and back.
        if (_endAnimTime < Time.time)
        {
            float oldScale = _transform.localScale.y;
            _endAnimTime = Time.time + (2 * animDuration);

            DOTween.Sequence()
                .Append(animRoot.DOScale(new Vector3(_transform.localScale.x, oldScale * minScale, _transform.localScale.z), animDuration))
                .Append(animRoot.DOScale(new Vector3(_transform.localScale.x, oldScale, _transform.localScale.z), animDuration));
        }
    }
}
