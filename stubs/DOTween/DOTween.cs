// Stand-in for DOTween: the DOTween static class (To, Sequence, Restart by target and id, Init)
// and the list of live tweens that the runner advances each frame.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Live tweens that are not nested in a sequence, in creation order.
        internal static readonly List<Tween> Tweens = new List<Tween>();
        static DOTweenRunner _runner;

        public static void Init()
        {
            EnsureRunner();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * (double)t), null);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Register(s);
            return s;
        }

        // Restarts the tweens with this target and id; answers how many.
        public static int Restart(object target, object id, bool includeDelay = true)
        {
            GameObject go = target as GameObject;
            if (go != null)
            {
                foreach (DOTweenAnimation a in go.GetComponents<DOTweenAnimation>()) a.EnsureTween();
            }
            int n = 0;
            foreach (Tween t in Tweens.ToArray())
            {
                if (Equals(t.target, target) && Equals(t.id, id))
                {
                    t.DoRestart(includeDelay);
                    n++;
                }
            }
            return n;
        }

        // Kills the tweens with this target; answers how many.
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in Tweens.ToArray())
            {
                if (t.active && Equals(t.target, target))
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        // A tweener from the value the getter gives when it starts to endValue; lerp gives the
        // value for an eased position.
        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            System.Func<T, T, float, T> lerp, object target)
        {
            return Setup(new Tweener(), getter, setter, endValue, duration, lerp, target);
        }

        internal static TTweener Setup<TTweener, T>(TTweener tweener, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, System.Func<T, T, float, T> lerp, object target) where TTweener : Tweener
        {
            T start = default(T);
            tweener.duration = duration;
            tweener.target = target;
            tweener.startup = () => start = getter();
            tweener.apply = e => setter(lerp(start, endValue, e));
            Register(tweener);
            return tweener;
        }

        internal static void Register(Tween t)
        {
            EnsureRunner();
            Tweens.Add(t);
        }

        internal static void Unregister(Tween t)
        {
            Tweens.Remove(t);
        }

        // The runner lives on a hidden object kept across scenes; it is made again when the
        // engine has destroyed it (as a reset between runs does), and the tweens of the old one
        // are dropped with it.
        static void EnsureRunner()
        {
            if (_runner == null)
            {
                foreach (Tween t in Tweens.ToArray()) t.Deactivate();
                Tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenRunner>();
            }
        }

        internal static void Update()
        {
            foreach (Tween t in Tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetDestroyed)
                {
                    t.DoKill(false);
                    continue;
                }
                if (!t.isPlaying) continue;
                try
                {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (System.Exception e)
                {
                    // As DOTween's safe mode: a failing tween is killed and the others go on.
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e);
                    t.DoKill(false);
                }
            }
        }
    }

    // The hidden component that advances the tweens on each frame of the engine.
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }

    public static class DOVirtual
    {
        // Calls callback after delay seconds (unscaled time unless ignoreTimeScale is false).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.DoAppendInterval(delay);
            s.isIndependentUpdate = ignoreTimeScale;
            s.onComplete = callback;
            return s;
        }
    }
}
