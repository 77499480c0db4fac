// Stand-in for the Unity engine: Time — follows the simulated clock that Engine.Frame advances, so waits cost no real
// time and runs are repeatable. Safe to read from any thread.
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        static double s_time, s_unscaled;
        static float s_delta, s_unscaledDelta, s_timeScale = 1f;
        static int s_frame;

        public static float time => (float)Volatile.Read(ref s_time);
        public static double timeAsDouble => Volatile.Read(ref s_time);
        public static float deltaTime => Volatile.Read(ref s_delta);
        public static float unscaledDeltaTime => Volatile.Read(ref s_unscaledDelta);
        public static float timeScale { get => Volatile.Read(ref s_timeScale); set => Volatile.Write(ref s_timeScale, value); }
        public static int frameCount => Volatile.Read(ref s_frame);
        /// <summary>
        /// Unity takes realtimeSinceStartupAsDouble from the real clock; this stub only sums the
        /// steps passed to Advance, so it stands still between frames.
        /// </summary>
        public static double realtimeSinceStartupAsDouble => Volatile.Read(ref s_unscaled);

        internal static void Advance(float dt)
        {
            Volatile.Write(ref s_unscaledDelta, dt);
            Volatile.Write(ref s_delta, dt * timeScale);
            Volatile.Write(ref s_time, s_time + dt * timeScale);
            Volatile.Write(ref s_unscaled, s_unscaled + dt);
            Interlocked.Increment(ref s_frame);
        }

        internal static void Reset()
        {
            Volatile.Write(ref s_time, 0); Volatile.Write(ref s_unscaled, 0);
            Volatile.Write(ref s_delta, 0f); Volatile.Write(ref s_unscaledDelta, 0f);
            Volatile.Write(ref s_timeScale, 1f); Volatile.Write(ref s_frame, 0);
        }
    }
}
