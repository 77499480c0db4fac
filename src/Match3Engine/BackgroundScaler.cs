/*
 * Rescales this object uniformly each late frame from the camera's orthographic size, floored at
 * minSize; e.g. size 3, minSize 5, multiplier 0.2 gives scale 1.
 */
using UnityEngine;

/// <summary>
/// Класс для скалирования фона
/// </summary>
namespace Match3Engine
{
    public class BackgroundScaler : MonoBehaviour
    {
        public Camera targetCamera;

        public float minSize = 5;
        public float multiplier = 0.2f;

        private void LateUpdate()
        {
            transform.localScale = Vector3.one * Mathf.Max(minSize, targetCamera.orthographicSize) *  multiplier;
        }
    }
}
