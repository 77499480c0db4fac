using System;
using UnityEngine;
using DG.Tweening;
using Match3Engine;

namespace Match3Engine
{
	public sealed class CollectPhotoFlyAnimation : FlyAnimation
	{
		public AnimationCurve FlyCurveX = null;
		public AnimationCurve FlyCurveY = null;
		public AnimationCurve FlyCurveZ = null;
		public float FlySpeed = 8;
		public float StartScale = 1;
		public float UpScale = 1.2f;
		public float EndScale = 1f;
		public float MinFlyDuration = 0.5f;
		public float PunchDuration = 0.4f;
		public float HideDuration = 0.1f;
		public Vector3 PunchVector = Vector3.down;
		public float PunchDeflection = 180f;
		/// <summary>
		/// Fly to point 'pos'
		/// </summary>
		/// <returns>Duration in seconds.</returns>
		/// <param name="pos">Position.</param>
		/// <param name="scale">Scale.</param>
		public override float FlyTo (Vector3 pos, float scale = 1, float timeScale = 1)
		{
			// Same timing rule as the item flight: distance over FlySpeed, cut by up to 20%, at
			// least MinFlyDuration.
			var duration = Mathf.Max(MinFlyDuration, (Vector3.Distance (transform.position, pos) / FlySpeed) * UnityEngine.Random.Range (0.8f, 1f));

			transform.localScale = Vector3.one * StartScale;

			// The color is driven through the first MeshRenderer found on this object or its
			// children. Reading material gives this renderer its own material instance, so the
			// white reset and fade touch only this object.
			var renderer = GetComponentInChildren<MeshRenderer>();
			renderer.material.color = Color.white;

			var seq = DOTween.Sequence ();
			seq.Append (transform.DOScale (UpScale, PunchDuration).SetEase (Ease.OutExpo));
			// The fixed one-second hold is counted in the returned length. With the defaults that
			// length is 0.1 + 0.4 + 1 + flight + 0.1 s.
			seq.AppendInterval(1f);
			seq.Append (transform.DOMoveX (pos.x, duration).SetEase (FlyCurveX));
			seq.Join (transform.DOMoveY (pos.y, duration * UnityEngine.Random.Range (0.85f, 1f)).SetEase (FlyCurveY));
			seq.Join (transform.DOScale (EndScale * scale, duration).SetEase (Ease.Linear));
			seq.Append (transform.DOScale (EndScale * scale, HideDuration).SetEase (Ease.Linear));
			seq.Join (renderer.material.DOColor (Constants.TRANSPARENT_COLOR, HideDuration).SetEase (Ease.Linear));
			seq.PrependInterval (0.1f);
			return seq.Duration ();
		}
	}
}
