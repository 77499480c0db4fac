// Stand-in for the Unity engine: ParticleSystem. No particles: a played system counts as playing until Stop, or, when it
// does not loop, until duration + startLifetime have passed in simulated time (Time.time).
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        float m_start;
        bool m_playing, m_paused;

        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public bool loop { get; set; } = true;

        public bool isPlaying => m_playing && !m_paused && (loop || Time.time < m_start + duration + startLifetime);
        public bool isPaused => m_playing && m_paused;
        public bool isStopped => !isPlaying && !isPaused;

        public void Play() { if (!isPlaying) m_start = Time.time; m_playing = true; m_paused = false; }
        public void Pause() { if (isPlaying) m_paused = true; }
        public void Stop() { m_playing = false; m_paused = false; }
        public void Clear() { }
    }
}
