/*
 * Animates a collected item toward a target in three stages. First it makes a short punch along
 * PunchVector, turned by a random angle, while growing to UpScale times scale. Then it makes a
 * curved flight that ends at EndScale times scale. Last, its own SpriteRenderer fades to
 * transparent. The color is reset to white first so a reused object starts visible. The returned
 * length includes a 0.1 s lead-in.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Match3Engine;

namespace Match3Engine
{
	public sealed class CollectItemFlyAnimation : FlyAnimation
	{
		public AnimationCurve FlyCurveX = null;
		public AnimationCurve FlyCurveY = null;
		public AnimationCurve FlyCurveZ = null;
		public float FlySpeed = 8;
		public float UpScale = 1f;
		public float EndScale = 0.8f;
		public float MinFlyDuration = 0.5f;
		public float PunchDuration = 0.4f;
		public float HideDuration = 0.1f;
		public Vector3 PunchVector = Vector3.down;
		public float PunchDeflection = 20f;
		/// <summary>
		/// Fly to point 'pos'
		/// </summary>
		/// <returns>Duration in seconds.</returns>
		/// <param name="pos">Position.</param>
		/// <param name="scale">Scale.</param>
		public override float FlyTo (Vector3 pos, float scale = 1, float timeScale = 1)
		{
			// Only a lower bound applies here. A 2-unit trip at speed 8 gives 0.2 to 0.25 s, which
			// is raised to 0.5 s.
			var duration = Mathf.Max(MinFlyDuration, (Vector3.Distance (transform.position, pos) / FlySpeed) * UnityEngine.Random.Range (0.8f, 1f));
			var punchVector = Utils.Rotate2DVec (PunchVector, UnityEngine.Random.Range (-PunchDeflection, PunchDeflection));
			SpriteRenderer renderer = GetComponent<SpriteRenderer> ();
			renderer.color = Color.white;

			var seq = DOTween.Sequence ();
			seq.Append (transform.DOMove (transform.position + punchVector, PunchDuration).SetEase (Ease.OutExpo));
			seq.Join (transform.DOScale (UpScale * scale, PunchDuration).SetEase (Ease.OutExpo));
			seq.Append (transform.DOMoveX (pos.x, duration).SetEase (FlyCurveX));
			// Y may finish up to 15% before X, which bends the path; the joined group still lasts
			// the full X duration.
			seq.Join (transform.DOMoveY (pos.y, duration * UnityEngine.Random.Range (0.85f, 1f)).SetEase (FlyCurveY));
			seq.Join (transform.DOScale (EndScale * scale, duration).SetEase (Ease.Linear));

			seq.Append (transform.DOScale (EndScale * scale, HideDuration).SetEase (Ease.Linear));
			seq.Join (renderer.DOColor (Constants.TRANSPARENT_COLOR, HideDuration).SetEase (Ease.Linear));
			seq.PrependInterval (0.1f);
			return seq.Duration ();
		}
	}
}
