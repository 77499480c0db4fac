/*
 * Draws an animated wavy line from start to end with a LineRenderer, and is meant to be reused
 * from a pool. Each frame it places the object at start and rotates it so its local Y axis points
 * at end. The drawn length eases toward the real distance. Each bend vertex is pushed sideways by
 * lineCurve, sampled at a phase that scrolls with speed, so the wave appears to travel. Alpha
 * fades in after spawn or pool exit; FadeOut fades it to zero and then despawns. Update rereads
 * start and end every frame, so they can be moved after Spawn.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Match3Engine
{
    public class SmoothLightning : MonoBehaviour, IPoolable, IUnityPoolable
    {
        public System.Action DespawnAction { get; set; }
        
        public int bend = 10;
        public Vector3 start;
        public Vector3 end;

        public Vector3[] bendPoint;

        public Color startColor;
        public Color endColor;
        public float speed = 10;
        public float minLength = 2;
        public AnimationCurve lineCurve;
        public AnimationCurve factorCurve;
        public float fadeSpeed = 1;
        public float moveSpeed = 5;
        public string sortingLayer;
        public int sortingOrder;
        public bool setColors;

        private LineRenderer line;
        private float distance;
        private bool destroing = false;

        private float angleZ;

        private Vector3 direction = Vector3.zero;
        private float shift = 0;

        void Awake()
        {
            line = GetComponent<LineRenderer>();

            // bend must not change after Awake: the array and vertex count are sized here, and
            // Update indexes up to bend.
            bendPoint = new Vector3[bend];

            line.SetVertexCount(bend);
            line.SetPositions(bendPoint);

            // Both colors start fully transparent, and Update raises their alpha to fade the line
            // in.
            startColor.a = 0;
            endColor.a = 0;
            line.SetColors(startColor, endColor);

            line.sortingLayerName = sortingLayer;
            line.sortingOrder = sortingOrder;

            // Length starts at 1 unit and eases toward the real distance, so a new line grows or
            // shrinks into place.
            distance = 1;
        }

        void Update()
        {
            direction = end - start;

            // Exponential smoothing: at moveSpeed 5 and 60 fps, each frame closes about 8% of the
            // remaining gap.
            distance = Mathf.Lerp(distance, direction.magnitude, Time.deltaTime * moveSpeed);
            // 57.29578 converts radians to degrees. Subtracting 90 turns the local +Y axis, along
            // which vertices are laid out, toward end.
            angleZ = Mathf.Atan2(direction.y, direction.x) * 57.29578f - 90;

            Vector3 angle = transform.localEulerAngles;
            angle.z = angleZ;

            // Depth is pinned at 100 whatever start.z holds.
            transform.position = new Vector3(start.x, start.y, 100);
            transform.localEulerAngles = angle;

            shift += Time.deltaTime * speed;

            if (shift > 1)
            {
                shift %= 1;
            }

            // For short lines, factor shrinks the sideways swing: a 1-unit line with minLength 2
            // swings half as far, and from minLength up the swing is full.
            float factor = Mathf.Clamp01(distance / minLength);

            for (int i = 0; i < bend; i++)
            {
                // Vertex i lies at fraction i/bend of the length. With bend 10 the last vertex is
                // at 0.9, so the line stops at 90% of distance.
                float f = (float)i / (float)bend;
                float s = shift + f;

                s %= 1;

                // The X offset is lineCurve at the scrolled phase, times factor, times factorCurve
                // at the vertex's place along the line.
                bendPoint[i] = 
                    new Vector3(lineCurve.Evaluate(s) * factor * factorCurve.Evaluate(f), f * distance);
            }

            // Fade-in runs only while not fading out, and both ends share one alpha. At fadeSpeed
            // 1 it takes about a second.
            if (startColor.a < 1 && !destroing)
            {
                endColor.a += Time.deltaTime * fadeSpeed;
                startColor.a = endColor.a;

                line.SetColors(startColor, endColor);
            }

            line.SetPositions(bendPoint);
        }

        public void FadeOut()
        {
            StartCoroutine(FadeOutRoutine());
        }
        
        /// <summary>
        /// Stopping coroutines cancels a fade in progress, so it cannot despawn the object again
        /// after reuse.
        /// </summary>
        public void OnPoolEnter()
        {
            StopAllCoroutines();
        }
        
        public void OnPoolExit()
        {
            destroing = false;
            startColor.a = 0;
            endColor.a = 0;
            line.SetColors(startColor, endColor);
            distance = 1;
        }

        public SmoothLightning Spawn(Transform parent, Vector3 start, Vector3 end)
        {
            transform.SetParent(parent, false);
            transform.position = start;
            this.start = start;
            this.end = end;
            return this;
        }

        private IEnumerator FadeOutRoutine()
        {
            // A second FadeOut call during a fade returns at once, so only one fade runs.
            if (destroing) yield break;

            destroing = true;

            // The fade stops just above zero and then despawns. OnPoolExit resets the alpha and
            // the flag for reuse.
            while (startColor.a > 0.01f)
            {
                endColor.a -= Time.deltaTime * fadeSpeed;
                startColor.a = endColor.a;

                line.SetColors(startColor, endColor);
                yield return 0;
            }
            
            Despawn();
        }
        
        public void Despawn()
        {
            if (DespawnAction != null)
            {
                DespawnAction();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        GameObject IUnityPoolable.gameObject
        {
            get
            {
                return gameObject;
            }
        }
    }
}
