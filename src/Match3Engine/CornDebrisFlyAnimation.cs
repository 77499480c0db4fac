/*
 * Throws a piece of debris to a point along curved X and Y paths, with a punch-scale wobble and a
 * quick random spin. Shortly before it arrives, Explode turns on the explosion particle, fades the
 * sprite and schedules the object's destruction.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Match3Engine;

namespace Match3Engine
{
	public class CornDebrisFlyAnimation : FlyAnimation
	{
		public AnimationCurve FlyCurveX = null;
		public AnimationCurve FlyCurveY = null;
		public AnimationCurve FlyCurveZ = null;
		public float FlySpeed = 10;
		public ParticleSystem ExplosionParticle;

		private Sequence _sequence;

		public override float FlyTo (Vector3 pos, float scale = 1, float timeScale = 1)
		{
			var duration = (Vector3.Distance (transform.position, pos) / FlySpeed) * UnityEngine.Random.Range (0.9f, 1f);

			var seq = DOTween.Sequence ();
			seq.Append (transform.DOMoveX (pos.x, duration).SetEase (FlyCurveX));
			seq.Join (transform.DOMoveY (pos.y, duration).SetEase (FlyCurveY));
			seq.Join (transform.DOPunchScale (Vector3.one * 0.5f, duration, 1, 0.2f).SetEase (Ease.Linear));
			// The spin takes only 0.1 s, so it does not lengthen the sequence beyond the flight.
			seq.Join (transform.DORotate (Vector3.forward * UnityEngine.Random.value * 180, 0.1f, RotateMode.Fast).SetEase (Ease.Linear));

			// Explode starts 0.3 s before the flight ends, and the return adds 0.3 s, so callers
			// wait until 0.6 s after the explosion begins.
			Invoke ("Explode", seq.Duration () - 0.3f);

			return seq.Duration () + 0.3f;
		}

		private void Explode()
		{
			ExplosionParticle.gameObject.SetActive(true);

			var spriteRenderer = GetComponentInChildren<SpriteRenderer>();
			spriteRenderer.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f);

			// The object lives for the particle's duration plus its start lifetime, measured from
			// the explosion.
			Destroy(gameObject, ExplosionParticle.duration + ExplosionParticle.startLifetime);
		}
	}
}
