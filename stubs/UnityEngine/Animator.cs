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
    }

    public struct AnimatorStateInfo
    {
        readonly string m_name;

        internal AnimatorStateInfo(string name) { m_name = name; }

        public bool IsName(string name) => m_name != null && m_name == name;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();
        string m_state;

        // The controller's parameters (a prefab's controller would give them; the host or a test sets them here).
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

        public void SetBool(string name, bool value) => m_values[name] = value;
        public void SetFloat(string name, float value) => m_values[name] = value;
        public void SetTrigger(string name) => m_values[name] = true;

        public void Play(string stateName) => m_state = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_state);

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
