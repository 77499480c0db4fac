// Stand-in for the Unity engine: Animator and its parameter/state types, and StateMachineBehaviour. No state machine runs:
// the animator keeps the parameters it is given (its controller's list in `parameters`) and the state that Play names.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
        public int nameHash => name == null ? 0 : name.GetHashCode();
    }

    public struct AnimatorStateInfo
    {
        readonly string m_name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length) { m_name = name; this.normalizedTime = normalizedTime; this.length = length; }

        public bool IsName(string name) => m_name != null && m_name == name;
        public float normalizedTime { get; }
        public float length { get; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();
        string m_state;
        float m_stateStart;

        // The controller's parameters (a prefab's controller would give them; the host or a test sets them here).
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => m_values[name] = value;
        public void SetFloat(string name, float value) => m_values[name] = value;
        public void SetInteger(string name, int value) => m_values[name] = value;
        public void SetTrigger(string name) => m_values[name] = true;
        public void ResetTrigger(string name) => m_values.Remove(name);
        public bool GetBool(string name) => m_values.TryGetValue(name, out var v) && v is bool b && b;
        public float GetFloat(string name) => m_values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public int GetInteger(string name) => m_values.TryGetValue(name, out var v) && v is int i ? i : 0;

        public void Play(string stateName) { m_state = stateName; m_stateStart = Time.time; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(m_state, (Time.time - m_stateStart) * speed, 0f);

        // A clone has its own parameter values.
        internal override void ResetLifecycle()
        {
            base.ResetLifecycle();
            m_values = new Dictionary<string, object>(m_values);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
