/*
 * Teaches one swap between two configured slots. Chips in the step's available slots are held with
 * lockReplace and every slot collider is turned off. After the field appears, only the two target
 * slots become clickable, a swap arrow, mask and popup are shown, and SwapChecker accepts only
 * that pair. Once the move is made, the chips are released, the overlays hidden, and colliders,
 * buttons, hints and the swap filter restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level41FUEController : FUEController
	{
		private bool inTask = false;

		protected override IEnumerator TutorRoutine ()
		{
			//FUE 41
			//disable hint
			SessionAssistant.main.showHint = false;

			//Prepare FUE data
			FUEStepFieldState data = LoadFUEStepData ("FUE_Level41");

			List<Chip> lockedChips = GetChipsFromAvailSlots (data.availSlotsPos);

			foreach (Chip c in lockedChips) {
				c.lockReplace = true;
			}

			DisableSlotColliders ();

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
			float scale = CalcScaleForSlot (Vector3.Distance (centerSlotPos, nearSlotPos));
			// The world-space midpoint of the two slots, where the swap arrow is placed.
			Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;


			GameObject swapImage = FindPrefabAndInstantiate ("Arrows_Swap", data.prefabs, null);
			if (swapImage) {
				swapImage.transform.position = centerOfSwap;
				// The arrow is turned 90 degrees when the two slots are in different rows, that
				// is, for a vertical swap.
				if (centerSlot.y != nearSlot.y) {
					swapImage.transform.localEulerAngles = new Vector3 (0, 0, 90);
				}
			}

			UIImageMaskController mask = CreateMask (data.maskPrefab, centerSlotPos, 0, 1, scale, scale);

			UIMatch3FUEWindow popup = ShowPopup (data.popupPrefab, data.popupShownPos, data.popupHidePos);
			popup.ShowTextBox (data.popupText);

			// Either order of the two target chips passes; any other swap is rejected.
			AnimationAssistant.main.SwapChecker = (a, b) => {
				return (centerSlot.GetChip () == a && nearSlot.GetChip () == b) ||
				(centerSlot.GetChip () == b && nearSlot.GetChip () == a);
			};

			// Only these two colliders are turned back on after the earlier DisableSlotColliders,
			// so no other slot responds to input.
			centerSlot.GetComponent<Collider2D> ().enabled = true;
			nearSlot.GetComponent<Collider2D> ().enabled = true;

			//  Wait until player sweeps
			yield return StartCoroutine (WaitUntilMakeMove ());

			centerSlot.GetComponent<Collider2D> ().enabled = false;
			nearSlot.GetComponent<Collider2D> ().enabled = false;

			//unlock chips
			foreach (Chip c in lockedChips) {
				if (c != null) {
					c.lockReplace = false;
				}
			}

			//HIDE ALL
			//  Hide hint
			HidePopup (popup, 0.6f);
			HideMask (mask, 0.5f);
			if (swapImage) {
				Destroy (swapImage);
			}

			//  Wait
			yield return new WaitForSeconds (0.7f);

			EnableSlotColliders ();

			//  Enable HUD buttons
			HUDController.EnableButtons ();

			//  Enable hint
			SessionAssistant.main.showHint = true;
			AnimationAssistant.main.SwapChecker = null;

			//Level tutor over
			FinishTutor ();
		}
	}
}
