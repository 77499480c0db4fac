// Stand-in for the Unity engine: the legacy Animation component, AnimationClip and AnimationState. Nothing is animated:
// a played clip counts as playing for its length in simulated time (Time.time), then the next queued clip plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        internal float m_start;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        /// <summary>
        /// time is read-only here and counts the simulated seconds since the clip started, times
        /// speed, unlike Unity, where AnimationState.time can also be set.
        /// </summary>
        public float time => Mathf.Max(0f, Time.time - m_start) * speed;
        /// <summary>
        /// Every clip ends after length / speed seconds, unlike Unity, where a looping wrap mode
        /// keeps it playing; here a speed of 0 or less never ends.
        /// </summary>
        internal float End => speed <= 0f ? float.PositiveInfinity : m_start + length / speed;
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        Queue<AnimationState> m_queue = new Queue<AnimationState>();
        AnimationState m_current;

        public AnimationState this[string name] { get { m_states.TryGetValue(name, out var s); return s; } }

        // Missing art: a null clip stands as a blank clip of length 0.
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) clip = new AnimationClip { name = newName };
            m_states[newName] = new AnimationState(clip, newName);
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;
        public int GetClipCount() => m_states.Count;

        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            m_queue.Clear();
            Start(s, Time.time);
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            var s = this[animation];
            if (s == null) return null;
            if (isPlaying) m_queue.Enqueue(s);
            else Start(s, Time.time);
            return s;
        }

        public void Stop() { m_current = null; m_queue.Clear(); }

        public bool isPlaying { get { Advance(); return m_current != null; } }
        public bool IsPlaying(string name) { Advance(); return m_current != null && m_current.name == name; }

        void Start(AnimationState s, float at) { s.m_start = at; m_current = s; }

        void Advance()
        {
            while (m_current != null && Time.time >= m_current.End)
            {
                float end = m_current.End;
                m_current = null;
                if (m_queue.Count > 0) Start(m_queue.Dequeue(), end);
            }
        }

        // A clone has its own states.
        internal override void ResetLifecycle()
        {
            base.ResetLifecycle();
            var states = new Dictionary<string, AnimationState>();
            foreach (var p in m_states) states[p.Key] = new AnimationState(p.Value.clip, p.Key) { speed = p.Value.speed };
            m_states = states;
            m_queue = new Queue<AnimationState>();
            m_current = null;
        }
    }
}
