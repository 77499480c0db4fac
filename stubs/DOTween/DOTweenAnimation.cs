// Stand-in for DOTween: DOTweenAnimation, the component that holds one tween set up in the
// editor (what it animates, the end value, duration, delay, ease, loops, id) and its onComplete
// event. Its tween's target is the GameObject and its id is the component's id, so
// DOTween.Restart(gameObject, id) finds it. The tween is made on first need (the tween
// property, DOTween.Restart on this GameObject, or Start when autoPlay is set), so fields set
// right after AddComponent still count. By default it waits to be played and is not killed when
// it completes, so it can be restarted.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            None,       // no value: only the timing (delay, duration, onComplete)
            LocalMove,  // transform.localPosition to endValueV3
            Scale,      // transform.localScale to endValueV3
            Rotate,     // transform.eulerAngles to endValueV3
            Color,      // Graphic or SpriteRenderer colour to endValueColor
            Fade        // Graphic or SpriteRenderer alpha to endValueFloat
        }

        public string id = "";
        public AnimationType animationType;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay;
        public bool autoKill;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor;
        public UnityEvent onComplete = new UnityEvent();

        Tween _tween;

        public Tween tween
        {
            get
            {
                EnsureTween();
                return _tween;
            }
        }

        void Start()
        {
            if (autoPlay) tween.Play();
        }

        internal void EnsureTween()
        {
            // A copy made by Instantiate shares the original's tween at first: it makes its own.
            if (_tween != null && ReferenceEquals(_tween.target, gameObject)) return;
            Tween t = CreateValueTween();
            t.target = gameObject;
            t.id = id;
            t.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType);
            t.autoKill = autoKill;
            t.onComplete = () => onComplete.Invoke();
            t.isPlaying = false;
            _tween = t;
        }

        Tween CreateValueTween()
        {
            Transform tr = transform;
            switch (animationType)
            {
                case AnimationType.LocalMove:
                    return DOTween.Make(() => tr.localPosition, v => tr.localPosition = v, endValueV3, duration, ShortcutExtensions.LerpV3, null);
                case AnimationType.Scale:
                    return tr.DOScale(endValueV3, duration);
                case AnimationType.Rotate:
                    return tr.DORotate(endValueV3, duration);
                case AnimationType.Color:
                {
                    Graphic g = GetComponent<Graphic>();
                    if (g != null) return g.DOColor(endValueColor, duration);
                    SpriteRenderer sr = GetComponent<SpriteRenderer>();
                    if (sr != null) return sr.DOColor(endValueColor, duration);
                    break;
                }
                case AnimationType.Fade:
                {
                    Graphic g = GetComponent<Graphic>();
                    if (g != null) return DOTween.Make(() => g.color.a, a => g.color = WithAlpha(g.color, a), endValueFloat, duration, ShortcutExtensions.LerpFloat, null);
                    SpriteRenderer sr = GetComponent<SpriteRenderer>();
                    if (sr != null) return DOTween.Make(() => sr.color.a, a => sr.color = WithAlpha(sr.color, a), endValueFloat, duration, ShortcutExtensions.LerpFloat, null);
                    break;
                }
            }
            Tweener empty = new Tweener();
            empty.duration = duration;
            DOTween.Register(empty);
            return empty;
        }

        static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}
