/*
 * Plays a collect effect as one DOTween sequence. After a 0.1 s delay the object punches out in a
 * random direction while growing, then flies to the target along separate X and Y curves, then
 * fades out. An Invoke timed to the sequence length disables the sprite and stops the particle
 * system. FlyTo returns that same length so callers can wait for arrival.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Match3Engine;

namespace Match3Engine
{
	public sealed class CollectEnergyFlyAnimation : FlyAnimation
	{
		public SpriteRenderer renderer;
		public ParticleSystem mainPs;
		public AnimationCurve FlyCurveX = null;
		public AnimationCurve FlyCurveY = null;
		public float MinDuration = 0.5f;
		public float MaxDuration = 1f;
		public float FlySpeed = 8;
		public float PunchScale = 2;
		public float StartScale = 0.2f;
		public float UpScale = 0.5f;
		public float EndScale = 0.9f;
		public float PunchDuration = 0.4f;
		public float HideDuration = 0.1f;

		/// <summary>
		/// Fly to point 'pos'
		/// </summary>
		/// <returns>Duration in seconds.</returns>
		/// <param name="pos">Position.</param>
		/// <param name="scale">Scale.</param>
		public override float FlyTo (Vector3 pos, float scale = 1, float timeScale = 1)
		{
			// Travel time is distance over FlySpeed, shortened by up to 20%, then clamped. A
			// 12-unit trip at speed 8 gives 1.5 s times 0.8 to 1, which clamps to MaxDuration 1 s.
			var duration = (Vector3.Distance (transform.position, pos) / FlySpeed) * UnityEngine.Random.Range (0.8f, 1f);
			duration = Mathf.Clamp (duration, MinDuration, MaxDuration);

			var punchVector = Utils.Rotate2DVec (Vector3.down, UnityEngine.Random.Range (0, 360)) * PunchScale;

			renderer.enabled = true;
			transform.localScale = Vector3.one * StartScale;

			var seq = DOTween.Sequence ();
			seq.Append (transform.DOMove (transform.position + punchVector, PunchDuration).SetEase (Ease.OutExpo));
			seq.Join (transform.DOScale (UpScale, PunchDuration).SetEase (Ease.OutExpo));
			seq.Append (transform.DOMoveX (pos.x, duration).SetEase (FlyCurveX));
			seq.Join (transform.DOMoveY (pos.y, duration).SetEase (FlyCurveY));
			seq.Join (transform.DOScale (EndScale, duration).SetEase (Ease.Linear));

			seq.Append (transform.DOScale (EndScale, HideDuration).SetEase (Ease.Linear));
			seq.Join (renderer.DOColor (Constants.TRANSPARENT_COLOR, HideDuration).SetEase (Ease.Linear));
			// The lead-in is prepended after the steps are built, so it delays all of them.
			// Duration() then counts 0.1 + PunchDuration + duration + HideDuration.
			seq.PrependInterval (0.1f);

			// HideSprite is looked up by name, so renaming it silently stops the cleanup.
			Invoke("HideSprite", seq.Duration());

			return seq.Duration ();
		}

		private void HideSprite()
		{
			renderer.enabled = false;
			mainPs.Stop();
		}
	}
}
