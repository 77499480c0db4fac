// Stand-in for DOTween: Tweener (a tween of one value from its start to an end value) and
// TweenerCore<T1, T2, TPlugOptions>, the typed tweener the path shortcuts return.
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        internal float duration;
        // Captures the start value when the tween leaves its delay.
        internal Action startup;
        // Sets the value for an eased position (0 = start, 1 = end; beyond 1 for incremental loops).
        internal Action<float> apply;

        internal Tweener()
        {
        }

        internal override float LoopDuration
        {
            get { return duration; }
        }

        internal override void Startup()
        {
            if (startup != null && !TargetDestroyed) startup();
        }

        internal override void Render(float loopTime, int loopIndex, bool callbacks)
        {
            if (apply == null || TargetDestroyed) return;
            float t = duration > 0f ? loopTime / duration : 1f;
            if (t > 1f) t = 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            float e = Easing.Evaluate(ease, easeCurve, t);
            if (loopType == LoopType.Incremental) e += loopIndex;
            apply(e);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore()
        {
        }
    }
}
