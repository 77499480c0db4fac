/*
 * Highlights one configured slot with a mask and a popup, waits for the player to click it, then
 * restores buttons and hints. Chips in the step's available slots get lockReplace set before the
 * field appears, and the flag is cleared 0.8 seconds after the hint is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level31FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine ()
		{
			//FUE 31
			//disable hint
			SessionAssistant.main.showHint = false;

			FUEStepFieldState data = LoadFUEStepData ("FUE_Level31");

			// Chips taken from the step's configured slot positions keep lockReplace set until the
			// hint is on screen.
			List<Chip> lockedChips = GetChipsFromAvailSlots (data.availSlotsPos);

			foreach (Chip c in lockedChips) {
				c.lockReplace = true;
			}

			//FUE step 1 (selection)
			//  Wait until field is shown
			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});

			//  Disable HUD buttons
			HUDController.DisableButtons ();

			//  Show answer hint
			Slot centerSlot = FieldAssistant.main.GetSlot (data.centerSlotPos.x, data.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot (data.nearSlotPos.x, data.nearSlotPos.y);
			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint (centerSlot.transform.position);
			Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint (nearSlot.transform.position);
			// The mask size comes from the distance in screen pixels between the centre and near
			// slots, not from a world-space distance.
			float scale = CalcScaleForSlot (Vector3.Distance (centerSlotPos, nearSlotPos));
			UIImageMaskController mask = CreateMask (data.maskPrefab, centerSlotPos, 0, 1, scale, scale);
			UIMatch3FUEWindow popup = ShowPopup (data.popupPrefab, data.popupShownPos, data.popupHidePos);
			popup.ShowTextBox (data.popupText);
			yield return new WaitForSeconds (0.8f);

			foreach (Chip c in lockedChips) {
				// A chip may have been destroyed during the wait; Unity's null check skips it.
				if (c != null) {
					c.lockReplace = false;
				}
			}

			//  Wait until player clicks
			yield return StartCoroutine (WaitUntilClick (mask, 5));

			//  Hide hint
			HidePopup (popup, 0.6f);
			HideMask (mask, 0.5f);

			//  Wait
			yield return new WaitForSeconds (0.7f);

			//  Enable HUD buttons
			HUDController.EnableButtons ();

			//  Enable hint
			SessionAssistant.main.showHint = true;

			//Level tutor over
			FinishTutor ();
		}
	}
}
