/*
 * A block that fills with charge. AddPower adds to power, redraws the liquid from the fill ratio
 * power/charge, and crushes once power reaches charge. Matches and explosions against it return
 * true and do no damage. CrushRoutine runs at most once per event and waits while the static
 * PauseCrushing is set. It clears its own slot, then walks its direction to the field edge,
 * scheduling a delayed ProcessClear on each reached slot and holding it with waitChip. It tweens
 * to the farthest reached slot, releases the slots, frees its grid cell, restores gravity and
 * destroys itself after the Destroy animation.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Engine;
using UnityEngine;

namespace Match3Engine
{
	public class Roller : Block
	{
		public int powerNow;
		public int power;
		/// <summary>
		/// Power needed to trigger the roll; it is the divisor of the fill ratio, so it must not be
		/// 0.
		/// </summary>
		public int charge = 1;

		/// <summary>
		/// Slots per second, used both for the clear delays and for the travel time.
		/// </summary>
		public float moveSpeed = 3f;

		public int directionX = 0;
		public int directionY = 1;

		public Transform luquidRoot;
		public Transform luquidTop;
		public SpriteRenderer luquid;
		public AnimationCurve luquidScaleCurve;
		public float luquidHeight;

		/// <summary>
		/// Static, so a single flag holds back every roller waiting to crush.
		/// </summary>
		public static bool PauseCrushing = false;

		public bool charged
		{
			get
			{
				return powerNow >= charge;
			}
		}

		public bool destroing;

		public override void Initialize()
		{
			// The roller turns off its own slot's gravity until CrushRoutine turns it back on.
			persistant = true;
			slot.gravity = false;
			_birth = SessionAssistant.EventCount;
            luquidRoot.rotation = Quaternion.identity;

			// AddPower(0) only draws the starting liquid level; a crush it might trigger is
			// ignored because _birth was just set to this event.
			AddPower(0);
		}

		public void AddPower(int power)
		{
			this.power += power;
			// Example: charge 4 and power 3 give t 0.75, so the top sits at 0.75 times
			// luquidHeight and the texture offset is lerp(1, -0.05, 0.75) = 0.2125.
			var t = (float)this.power / (float)charge;

			luquidTop.localPosition = new Vector3(luquidTop.localPosition.x, luquidHeight * t);
			luquidTop.localScale = Vector3.one * luquidScaleCurve.Evaluate(t);
			luquid.material.SetTextureOffset("_AlphaTex", new Vector2(0, Mathf.Lerp(1f, -0.05f, t)));

			if (this.power >= charge)
				TryCrush();
		}

        public override bool ProcessMatchIn()
        {
			return true;
		}

        public override bool ProcessExplodeIn()
        {
			return true;
		}

		public override bool ProcessMatchNear(int nearId)
        {
			return true;
		}

		/// <summary>
		/// force is not used; every call starts CrushRoutine, which does its own once-per-event
		/// check.
		/// </summary>
		public override void TryCrush(bool force = false)
        {
			StartCoroutine(CrushRoutine());
		}

		private System.Collections.IEnumerator CrushRoutine()
        {
			// A roller created or crushed during the current event does not roll again in it.
			if (_birth == SessionAssistant.EventCount)
            {
				yield break;
			}

			_birth = SessionAssistant.EventCount;
            destroing = true;

			if (PauseCrushing)
				yield return new WaitWhile(() => PauseCrushing);

            Slot maxSlot = null;
            float dist = 0;
			List<Slot> availSlots = new List<Slot>();
			// waitChip on each affected slot is held until the roll ends.
			slot.waitChip = true;
			slot.SetBlock(null);
			slot.ProcessClear();

			if (directionX != 0)
            {
				int endPos = directionX > 0 ? FieldAssistant.fieldWidth : 0;

				int i = slot.x;
				do
                {
					i += directionX;
					var nextSlot = FieldAssistant.main.GetSlot(i, slot.y);

					// Horizontal travel skips slots holding an obstacle but keeps going past them;
					// the vertical walk below has no such check.
					if (nextSlot != null && !nextSlot.GetObstacle())
                    {
						maxSlot = nextSlot;
                        // Example: with the roller at x 2, a slot at x 5 and moveSpeed 3, that
                        // slot is cleared 1 second later, as the roller reaches it.
                        dist = Mathf.Abs(slot.x - i);

						// Invoke calls the Slot's ProcessClear by name after the delay.
						nextSlot.Invoke("ProcessClear", dist / moveSpeed);
						nextSlot.waitChip = true;
						availSlots.Add(nextSlot);
					}

				} while (directionX > 0 ? i < endPos : i > endPos);
			}
            else if (directionY != 0)
            {
				int endPos = directionY > 0 ? FieldAssistant.fieldHeight - 1 : 0;

				int i = slot.y;
				do
                {
					i += directionY;
					var nextSlot = FieldAssistant.main.GetSlot(slot.x, i);
					if (nextSlot != null)
                    {
						maxSlot = nextSlot;
                        dist = Mathf.Abs(slot.y - i);

						nextSlot.Invoke("ProcessClear", dist / moveSpeed);
						nextSlot.waitChip = true;
						availSlots.Add(nextSlot);
					}
				} while (directionY > 0 ? i < endPos : i > endPos);
			}

			// With no reachable slot, the roller stays where it is.
			_animation.Play("Move");
            // dist is left at the last reached slot, so the travel time matches the last scheduled
            // clear; with none reached it is 0 and the roller stays put.
            float time = dist / moveSpeed;
			var tween =
				transform
					.DOMove(maxSlot != null ? maxSlot.transform.position : transform.position, time)
					.SetEase(Ease.Linear);
			// Duration(true) includes loops, so the wait covers the whole tween.
			yield return new WaitForSeconds(tween.Duration(true));

			foreach (var s in availSlots)
            {
				s.waitChip = false;
			}

			slot.waitChip = false;

			AudioAssistant.Shot("BlockCrush");
			_animation.Play("Destroy");
			level = 0;
			// slot still refers to the starting slot, so it is that cell of the blocks grid that
			// is zeroed.
			FieldAssistant.main.field.blocks[slot.x, slot.y] = 0;
			slot.gravity = true;
			SlotGravity.Reshading();

			yield return new WaitWhile(() => _animation.isPlaying);
			Destroy(gameObject);
		}
	}
}
