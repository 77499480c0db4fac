// Stand-in for DOTween: the DO... shortcut extensions on engine and TextMesh Pro components that
// the game calls. Each makes a tweener whose target is the component it was called on (DOKill
// finds tweens by that target).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut hands a getter, a setter, the end value and a lerp function to DOTween.Make,
    /// except the path shortcuts, which build their tweener themselves in PathTween.
    /// </summary>
    public static class ShortcutExtensions
    {
        internal static readonly Func<float, float, float, float> LerpFloat = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<Vector2, Vector2, float, Vector2> LerpV2 = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<Vector3, Vector3, float, Vector3> LerpV3 = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<Color, Color, float, Color> LerpColor = (a, b, t) => new Color(
            a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
        }

        // Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.position, v => target.position = v, endValue, duration, LerpV3, target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            }, endValue, duration, LerpFloat, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration, LerpFloat, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, LerpV3, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Turns each Euler angle the short way round to endValue.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Vector3, Vector3, float, Vector3> lerpAngles = (a, b, t) => new Vector3(
                a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);
            // The mode argument is ignored here and each Euler angle is always lerped the short
            // way, whereas DOTween also offers modes such as FastBeyond360 and the axis-add modes
            // that change how the rotation runs.
            return DOTween.Make(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, lerpAngles, target);
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        // Shakes the scale by up to punch and back to where it started: vibrato swings, each
        // swing smaller than the last; the swings below the start are scaled by elasticity.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Func<Vector3, Vector3, float, Vector3> punchAt = (start, p, t) =>
            {
                if (t >= 1f) return start;
                float w = (float)Math.Sin(t * Math.PI * 2.0 * Math.Max(vibrato, 1));
                if (w < 0f) w *= elasticity;
                return start + p * (w * (1f - t));
            };
            // The tween's "end value" is the punch itself: punchAt ends where the scale started.
            return DOTween.Make(() => target.localScale, v => target.localScale = v, punch, duration, punchAt, target);
        }

        // Moves along the path from the current position through the waypoints.
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear)
        {
            return PathTween(() => target.position, v => target.position = v, path, duration, pathType, target);
        }

        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear)
        {
            return PathTween(() => target.localPosition, v => target.localPosition = v, path, duration, pathType, target);
        }

        static TweenerCore<Vector3, Path, PathOptions> PathTween(DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3[] waypoints, float duration, PathType pathType, object target)
        {
            var tw = new TweenerCore<Vector3, Path, PathOptions>();
            Path p = null;
            tw.duration = duration;
            tw.target = target;
            tw.startup = () =>
            {
                Vector3[] points = new Vector3[waypoints.Length + 1];
                points[0] = getter();
                Array.Copy(waypoints, 0, points, 1, waypoints.Length);
                p = new Path(pathType, points);
            };
            // Positions come from Path.Evaluate, which spaces CatmullRom progress by straight-line
            // distance between the points, while DOTween measures progress along the curve itself
            // so the speed stays even.
            tw.apply = e => setter(p.Evaluate(e));
            DOTween.Register(tw);
            return tw;
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration, LerpV2, target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.anchoredPosition.x, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = Snap(x, snapping);
                target.anchoredPosition = p;
            }, endValue, duration, LerpFloat, target);
        }

        // Colours (Image and TMP_Text are Graphics)

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, c => target.color = c, endValue, duration, LerpColor, target);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, c => target.color = c, endValue, duration, LerpColor, target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return DOTween.Make(() => target.color, c => target.color = c, endValue, duration, LerpColor, target);
        }

        // Slider

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(() => target.value, v => target.value = Snap(v, snapping), endValue, duration, LerpFloat, target);
        }

        // TextMesh Pro: writes endValue over the text one character after another.
        public static Tweener DOText(this TMP_Text target, string endValue, float duration)
        {
            Func<string, string, float, string> type = (start, end, t) =>
            {
                // Rich-text tags count as plain characters here, so partly written text can show
                // cut tags; DOTween's DOText skips tags by default through its richTextEnabled
                // argument.
                int n = (int)Math.Round(end.Length * Mathf.Clamp01(t));
                return n >= start.Length ? end.Substring(0, n) : end.Substring(0, n) + start.Substring(n);
            };
            return DOTween.Make(() => target.text ?? string.Empty, s => target.text = s, endValue ?? string.Empty, duration, type, target);
        }

        // Kills the tweens whose target is this component; answers how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
