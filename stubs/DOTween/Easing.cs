// Stand-in for DOTween: the ease formulas (position 0..1 in, eased position out).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Maps a position 0..1 to an eased position; an assigned curve replaces the ease.
    /// </summary>
    internal static class Easing
    {
        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null)
            {
                return curve.Evaluate(t);
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                default:
                    return t * (2f - t); // OutQuad
            }
        }
    }
}
