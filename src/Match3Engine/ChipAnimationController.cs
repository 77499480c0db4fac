/*
 * Registers the chip's animation clips on its Animation component when the object wakes, so they
 * can later be played by name. Each fixed clip slot that is assigned becomes a clip under a
 * matching fixed name, and each extra list entry becomes a clip under its own hash string.
 */
namespace Match3Engine
{
	using UnityEngine;

	/// <summary>
	/// The attribute guarantees that GetComponent in Awake finds an Animation.
	/// </summary>
	[RequireComponent(typeof(Animation))]
	public class ChipAnimationController : MonoBehaviour
	{
		public ChipAnimations	animations;

		private Animation 		animation;

		protected void Awake()
		{
			animation = GetComponent<Animation>();

			if (animations.AppearAnimation) 	animation.AddClip(animations.AppearAnimation, "Appear");
			if (animations.DestroyAnimation) animation.AddClip(animations.DestroyAnimation, "Destroy");
			if (animations.IdleAnimation) 		animation.AddClip(animations.IdleAnimation, "Idle");
			if (animations.FallAnimation) 		animation.AddClip(animations.FallAnimation, "Fall");
			if (animations.FadeInAnimation) 	animation.AddClip(animations.FadeInAnimation, "FadeIn");
			if (animations.FadeOutAnimation) 	animation.AddClip(animations.FadeOutAnimation, "FadeOut");
			if (animations.BumpDownAnimation) animation.AddClip(animations.BumpDownAnimation, "BumpDown");
			if (animations.HintAnimation)		animation.AddClip(animations.HintAnimation, "Hint");
			if (animations.LockedAnimation)	animation.AddClip(animations.LockedAnimation, "Locked");
			if (animations.DefeatAnimation)	animation.AddClip(animations.DefeatAnimation, "Defeat");

			// Entries that lack either a name or a clip are skipped.
			foreach (ChipAnimations.AnimationInfo info in animations.Animations)
				if (!string.IsNullOrEmpty(info.hash) && info.clip != null)
					animation.AddClip(info.clip, info.hash);
		}
	}
}
