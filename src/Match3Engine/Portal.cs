/*
 * Portals come in pairs linked through Connected, and a negative id marks the input side. Output
 * portals are turned 180 degrees on Initialize. In Update, an input with no move pending starts
 * MoveChipsRoutine once ValidateMove passes. That routine waits, waits until gravity is allowed,
 * checks again, and asks its output to Transfer the chip. The output plays PortalIn, takes the
 * chip into its own slot, plays PortalOut, and then calls EndTransferChip on its own Connected
 * portal.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine 
{
	public class Portal : Immovable
	{
		public int id;
		public Sprite[] sprites;

		public Portal Connected;

		/// <summary>
		/// Non-null while a move is pending; it is cleared by the early exit in MoveChipsRoutine or
		/// by EndTransferChip.
		/// </summary>
		private Coroutine _moveCoroutineRef;
		/// <summary>
		/// Only input portals poll for chips to send.
		/// </summary>
		private bool isInput;

		public override void Initialize()
        {
            if (id < 0) 
				isInput = true;

			if (!isInput) 
				transform.Rotate(Vector3.forward * 180);
		}

		protected void Update()
		{
			if (isInput && _moveCoroutineRef == null)
            {
				if (ValidateMove())
					_moveCoroutineRef = StartCoroutine(MoveChipsRoutine(0.1f));
			}
		}

		private bool ValidateMove()
		{
			// A move needs a chip on this side that is not being destroyed, an empty output slot,
			// and on both slots gravity on, no lock and no pending chip.
			return GetChip() != null && !GetChip().destroing &&
				Connected.GetChip() == null &&
				!Connected.slot.locked && !slot.locked &&
				!Connected.slot.waitChip && !slot.waitChip &&
				Connected.slot.gravity && slot.gravity;
		}

		private IEnumerator MoveChipsRoutine(float delay)
        {
			yield return new WaitForSeconds(delay);

			// Wait gravity
			var wait_gravity = new WaitWhile(() => !SessionAssistant.main.CanIGravity());
			// State may change while waiting, so the chip and the output slot are checked again
			// below.
			yield return wait_gravity;

			// valid chip and state
			if (GetChip() == null || GetChip().destroing || 
                Connected.GetChip() != null)
			{
				_moveCoroutineRef = null;
				yield break;
			}

			// TRANSFER
			Connected.Transfer(GetChip());
		}

       protected void Transfer(Chip chip)
        {
			StartCoroutine(TransferChipRoutine(chip));
        }

		private IEnumerator TransferChipRoutine(Chip chip)
        {
			// The matching counter is raised only while PortalIn plays and lowered before the chip
			// is placed.
			SessionAssistant.main.matching++;
			// first we play chip animation
			string prevChipAnim = string.Empty;
			if (chip.animation)
			{
				// The name of a clip that was playing is kept so it can resume after PortalOut.
				if (chip.animation.isPlaying) 
					prevChipAnim = Utils.GetCurrAnimationName(chip.animation);

				chip.animation.Play("PortalIn");
				if (chip.animation.isPlaying)
				{
					float endTime = Time.time + chip.animation.GetClip("PortalIn").length;
					// The wait ends early if the chip is gone or starts being destroyed.
					yield return new WaitWhile(() => chip && !chip.destroing && Time.time < endTime);
				}
			}
			SessionAssistant.main.matching--;

			// out to picket
			SetChip(chip);

			if (chip != null && !chip.destroing)
			{
                // The chip jumps to the output portal's position before PortalOut plays.
                chip.transform.position = transform.position;
				if (chip.animation)
				{
					chip.animation.Play("PortalOut");
					if (!string.IsNullOrEmpty(prevChipAnim)) 
						chip.animation.PlayQueued(prevChipAnim);
				}
			}

			// informing Output about end
			Connected.EndTransferChip();
		}

		public void EndTransferChip()
        {
			_moveCoroutineRef = null;
        }

		protected void SetChip(Chip chip)
		{
			slot.SetChip(chip);
		}

		public Chip GetChip()
		{
			return slot.GetChip();
		}
	}
}
