using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The camera of the level and the showing of the board: the board is scaled to fit the view
    /// when shown and shrinks away when hidden (it keeps running while hidden).
    /// </summary>
    public class FieldCamera : MonoSingleton<FieldCamera>
    {
        /// <summary>
        /// Part of the view height the board may take; the rest is for the HUD.
        /// </summary>
        const float FIELD_HEIGHT_PART = 0.7f;
        const float HIDE_DURATION = 0.3f;

        public Camera camera;

        public bool IsFieldShown { get; private set; }

        protected override void Init()
        {
            base.Init();
            if (!camera)
                camera = GetComponent<Camera>();
            if (!camera)
                camera = Camera.main;
        }

        /// <summary>
        /// Scale of the board on screen: the board with a margin of one cell fits the view.
        /// </summary>
        public static float GetFieldScale()
        {
            var cam = HasInstance ? Instance.camera : null;
            float viewHeight = cam ? cam.orthographicSize * 2f : 10f;
            float viewWidth = viewHeight * (cam ? cam.aspect : 1f);
            float cell = FieldAssistant.main ? FieldAssistant.main.CellSize : 1f;
            return Mathf.Min(viewWidth / ((FieldAssistant.fieldWidth + 1) * cell),
                             viewHeight * FIELD_HEIGHT_PART / ((FieldAssistant.fieldHeight + 1) * cell));
        }

        public static Vector3 WorldToScreenPoint(Vector3 position)
        {
            return Instance.camera.WorldToScreenPoint(position);
        }

        public void ShowField()
        {
            StopAllCoroutines();
            if (FieldAssistant.main && FieldAssistant.main.root)
                FieldAssistant.main.root.localScale = Vector3.one * GetFieldScale();
            IsFieldShown = true;
        }

        public IEnumerator HideFieldRoutine()
        {
            IsFieldShown = false;
            var root = FieldAssistant.main ? FieldAssistant.main.root : null;
            if (!root)
                yield break;
            var scale = root.localScale;
            for (float t = 0f; t < HIDE_DURATION && root; t += Time.deltaTime)
            {
                root.localScale = scale * (1f - t / HIDE_DURATION);
                yield return null;
            }
            if (root)
                root.localScale = Vector3.zero;
        }
    }
}
