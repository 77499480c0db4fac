/*
 * If a depth bomb (a bomb whose chip id is 26) is on the board, blocks input, highlights the bomb
 * with a mask, a popup and an arrow toward the popup, and waits for a click. If no such bomb is
 * present, it schedules MEGA_BOMB_FUE instead. A run that started from that scheduled entry clears
 * it and resets currLevel to 0. Both exit paths restore colliders, buttons, hints and the swap
 * filter before calling FinishTutor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level300FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine ()
		{
			// Read once at the start; it decides the schedule clearing and the currLevel reset on
			// every exit path.
			bool scheduledExtraFUE = IsFUEScheduled (MEGA_BOMB_FUE);

			//FUE
			SessionAssistant.main.showHint = false;

			FUEStepFieldState data = LoadFUEStepData ("FUE_Level300");

			HUDController.DisableButtons ();
			DisableSlotColliders ();

			//  Wait until field is shown
			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});

			Bomb bomb = GetDepthBombPowerup ();

			// find megabomb and point on it
			if (bomb != null) {
				yield return new Utils.WaitWhile (SessionAssistant.main.CanIWait, 0.5f);
				// The bomb is checked again after the wait, because it or its chip may have been
				// destroyed or moved off the board; Unity's null comparison also catches destroyed
				// objects.
				if (bomb == null || bomb.GetChip () == null || bomb.GetChip ().parentSlot == null) {
					// Leaving here restores buttons, colliders and hints first.
					EnableSlotColliders ();
					HUDController.EnableButtons ();
					SessionAssistant.main.showHint = true;
					AnimationAssistant.main.SwapChecker = null;
					if (scheduledExtraFUE) {
						currLevel = 0;
					}
					FinishTutor ();
					yield break;
				}

				Slot centerSlot = bomb.GetChip ().parentSlot.slot;
				Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint (centerSlot.transform.position);
				float scale = FieldCamera.GetFieldScale ();
				// The mask is centred on the bomb's screen position, and its size is twice the
				// field scale.
				UIImageMaskController mask = CreateMask (data.maskPrefab, centerSlotPos, 1, 1, scale * 2, scale);

				UIMatch3FUEWindow popup;
				// A bomb in the lower half of the rows (below the integer half of fieldHeight)
				// uses the alternate popup positions.
				if (centerSlot.y < FieldAssistant.fieldHeight / 2) {
					popup = ShowPopup (data.popupPrefab, data.popupShownPos2, data.popupHidePos2);
				} else {
					popup = ShowPopup (data.popupPrefab, data.popupShownPos, data.popupHidePos);
				}
				popup.ShowTextBox (data.popupText);

				yield return new WaitForSeconds (0.5f);

				GameObject arrow = FindAndInstantiateArrow ("Arrow_Show", data.prefabs, centerSlotPos,
					                   popup.transform.position, offset: 0.2f);

				yield return StartCoroutine (WaitUntilClick (mask, 5f));

				HidePopup (popup, 0.6f);
				HideMask (mask, 0.5f);
				if (arrow) {
					Destroy (arrow);
				}

				if (scheduledExtraFUE) {
					ClearScheduledFUE (MEGA_BOMB_FUE);
				}
			} else {
				TryScheduleFUE (MEGA_BOMB_FUE);
			}

			yield return new WaitForSeconds (0.7f);
			EnableSlotColliders ();
			HUDController.EnableButtons ();
			SessionAssistant.main.showHint = true;
			AnimationAssistant.main.SwapChecker = null;

			if (scheduledExtraFUE) {
				currLevel = 0;
			}

			FinishTutor ();
		}

		Bomb GetDepthBombPowerup()
		{
			foreach (Bomb bomb in FieldAssistant.main.allBombs) {
				if (bomb && bomb.GetChip () && bomb.GetChip ().id == 26 && bomb.GetChip ().parentSlot) {
					return bomb;
				}
			}

			return null;
		}
	}
}
