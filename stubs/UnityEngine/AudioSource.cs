// Stand-in for the Unity engine: AudioSource and AudioClip. No sound is made: a played clip counts as playing for its
// length in simulated time (Time.time), or until Stop when it loops.

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float m_start;
        bool m_playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        public bool isPlaying => m_playing && clip != null && (loop || Time.time < m_start + clip.length);

        public void Play() { m_playing = true; m_start = Time.time; }
        public void Stop() => m_playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
