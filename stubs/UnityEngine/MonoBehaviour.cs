// Stand-in for the Unity engine: MonoBehaviour — the base of the game's scripts. The engine (Engine.cs) calls their
// Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy by reflection and runs their coroutines and Invokes.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_routine == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        // Calls the method of that name (any access) after time seconds of game time.
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }
}
