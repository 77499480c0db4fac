// Stand-in for the Unity engine: UnityEngine.Audio.AudioMixerSnapshot. No mixer runs: the snapshot last transitioned to is
// kept, for a test to read.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public static AudioMixerSnapshot current { get; private set; }

        public void TransitionTo(float timeToReach) => current = this;
    }
}
