// Stand-in for DOTween: TweenExtensions, the controls of a running tween (Play, Kill, Complete,
// IsPlaying, Duration).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.DoPlay();
            return t;
        }

        // Kills the tween; with complete it first jumps to the end and fires OnComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            t.DoKill(complete);
        }

        // Jumps to the end; withCallbacks fires OnComplete.
        public static void Complete(this Tween t, bool withCallbacks)
        {
            t.DoComplete(withCallbacks);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.isPlaying;
        }

        // Length without the delay; with includeLoops, all loops (infinite for endless loops).
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (!includeLoops) return t.LoopDuration;
            return t.loops < 0 ? float.PositiveInfinity : t.LoopDuration * t.loops;
        }
    }
}
