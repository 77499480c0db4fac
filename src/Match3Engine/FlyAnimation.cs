/*
 * Abstract component whose subclasses implement FlyTo toward a world position.
 */
using UnityEngine;

namespace Match3Engine {
    public abstract class FlyAnimation : MonoBehaviour {
        public abstract float FlyTo(Vector3 pos, float scale = 1f, float timeScale = 1f);
    }
}
