/*
 * Runs a main sequence of lessons alongside a separate pumpkin lesson. TutorRoutine plays the
 * moves and energy bar steps, starts PumkinTutorRoutine without waiting for it, then plays the
 * charge step and UseFruitFUE before restoring input and calling FinishTutor. The pumpkin and
 * rainbow lessons share the inTask flag: each waits until it is false, sets it, shows its
 * overlays, and clears it when done, so only one of them owns the screen at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level4FUEController : FUEController
	{
		/// <summary>
		/// A lock shared by PumkinTutorRoutine and UseFruitFUE: set when a lesson claims the
		/// screen, cleared when that lesson ends.
		/// </summary>
		private bool inTask = false;

		protected override IEnumerator TutorRoutine ()
		{
			SessionAssistant.main.showHint = false;

			SetAllColliders (false);

			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});



			yield return StartCoroutine (MovesFUE ("FUE_Level4"));
			yield return StartCoroutine (EnergyBarFUE ("FUE_Level4a"));
			// This coroutine is not awaited, so the pumpkin lesson runs in parallel and may still
			// be waiting for a pumpkin when the main sequence finishes.
			StartCoroutine (PumkinTutorRoutine ());
			yield return StartCoroutine (ChargeFruitFUE ("FUE_Level4b"));
			yield return StartCoroutine (UseFruitFUE ("FUE_Level4d"));



			SetAllColliders (true);
			HUDController.EnableButtons ();
			SessionAssistant.main.showHint = true;

			AnimationAssistant.main.SwapChecker = null;
			FinishTutor ();
		}

		IEnumerator PumkinTutorRoutine()
		{
			FUEStepFieldState data = LoadFUEStepData ("FUE_Level4c");


			yield return new WaitForSeconds (0.7f);

			// Every wait below is followed by continue, so all conditions are checked again from
			// the top; the loop exits only in a pass where a pumpkin is present, CanIWait is true,
			// the session is playing and inTask is free.
			while (true) {
				if (!GetPumpkinPowerup ()) {
					yield return new WaitUntil (() => {
						return GetPumpkinPowerup ();
					});
				}

				//If player interact with something - waits
				if (!SessionAssistant.main.CanIWait ()) {
					yield return new WaitUntil (() => {
						return SessionAssistant.main.CanIWait ();
					});
					continue;
				}

				//if the session is not playing - waits
				if (!SessionAssistant.main.isPlaying) {
					yield return new WaitUntil (() => {
						return SessionAssistant.main.isPlaying;
					});
					continue;
				}

				//if any other hint is busy
				if (inTask) {
					yield return new WaitWhile (() => {
						return inTask;
					});
					yield return 0;
					continue;
				} else {
					inTask = true;
					break;
				}
			}

			DisableSlotColliders ();
			// Nothing yields between the loop's last check and this call, so the pumpkin found
			// there is still returned here.
			Bomb pumpkin = GetPumpkinPowerup ();

			Vector3 powerupScreenPos = FieldCamera.Instance.camera.WorldToScreenPoint (pumpkin.transform.position);

			UIImageMaskController mask = CreateMask (data.maskPrefab, powerupScreenPos, 1, 1, 2, 0.8f);

			Slot slot = pumpkin.GetChip().parentSlot.slot;
			UIMatch3FUEWindow popup;
			// The slot is checked for null first; rows below the integer half of fieldHeight use
			// the alternate popup positions.
			if (slot && slot.y < FieldAssistant.fieldHeight / 2) {
				popup = ShowPopup (data.popupPrefab, data.popupShownPos2, data.popupHidePos2);
			} else {
				popup = ShowPopup (data.popupPrefab, data.popupShownPos, data.popupHidePos);
			}
			popup.ShowTextBox (data.popupText);

			yield return StartCoroutine (WaitUntilClick (mask, 5f));


			HidePopup (popup, 0.6f);
			HideMask (mask, 0.5f);


			yield return new WaitForSeconds (0.7f);
			EnableSlotColliders ();
			// inTask is released after the pause, so UseFruitFUE cannot claim the screen while
			// this popup is hiding.
			inTask = false;
		}

		IEnumerator UseFruitFUE (string levelName)
		{
			List<int> collectList = new List<int> ();
			foreach (CollectLevelLogic.CollectingProgressData collect in SessionAssistant.logic.Collecting) {
				if (collect.id < 6) {
					collectList.Add (collect.id);
				}
			}
			SessionAssistant.logic.SpentEnergyExternalPredicate = (x) => {
				return !FieldAssistant.main.IsSlotLocked (x, false) && x.GetChip () != null &&
					collectList.Contains (x.GetChip ().id);
			};


			HUDController.EnableButtons ();

			//fue
			SetFUEData ("FUE_Level4d");
			yield return new WaitForSeconds (0.7f);


			// Blocks until a rainbow is on the board and the pumpkin lesson does not hold inTask;
			// it returns with inTask set.
			yield return StartCoroutine (WaitActualRainbowRoutine ());


			DisableSlotColliders ();
			SessionAssistant.logic.SpentEnergyExternalPredicate = null;

			Rainbow rainbow = GetRainbowPowerup ();

			// The pair is stored in the centerSlot and nearSlot fields, because GetScale,
			// GetCenterOfSwap and GetArrowRotation take no arguments and are called only after
			// both are set.
			centerSlot = new SceneSlot (rainbow.GetChip ().parentSlot.slot);
			Vector3 powerupScreenPos = centerSlot.SlotWorldPosition;

			//try to find near simple chip
			foreach (Side s in Utils.straightSides) {
				nearSlot = new SceneSlot (centerSlot.Slot [s]);
				if (nearSlot.Slot != null &&
				        !FieldAssistant.main.IsSlotLocked (nearSlot.Slot, false) &&
				        nearSlot.Slot.GetChip () &&
				        collectList.Contains (nearSlot.Slot.GetChip ().id)) {
					break;
				} else {
					nearSlot = null;
				}
			}

			// try to find any chip
			if (nearSlot == null) {
				foreach (Side s in Utils.straightSides) {
					nearSlot = new SceneSlot (centerSlot.Slot [s]);
					if (nearSlot.Slot != null &&
					        !FieldAssistant.main.IsSlotLocked (nearSlot.Slot, false) &&
					        nearSlot.Slot.GetChip ()) {
						break;
					} else {
						nearSlot = null;
					}
				}
			}

			// With no usable neighbour, colliders are turned back on, inTask is released, and the
			// lesson ends without a swap.
			if (nearSlot == null) {
				EnableSlotColliders ();
				inTask = false;
				yield break;
			}

			HUDController.DisableButtons ();

			//show my fue
			centerSlot.Collider.enabled = true;
			nearSlot.Collider.enabled = true;

			float scale = GetScale ();
			SetSwapImage (GetCenterOfSwap (), scale, GetArrowRotation ());

			mask = CreateMask (data.maskPrefab, powerupScreenPos, 1, 1, 2, scale);
			// A same-row pair flips the mask; otherwise mirrorY faces it toward the neighbour, so
			// a neighbour at y+1 sets mirrorY true.
			mask.flipXY = nearSlot.Slot.y == centerSlot.Slot.y;
			if (mask.flipXY) {
				mask.mirrorY = nearSlot.Slot.x > centerSlot.Slot.x;
			} else {
				mask.mirrorY = nearSlot.Slot.y > centerSlot.Slot.y;
			}
			mask.ApplyParams ();

			if (centerSlot.Slot.y < FieldAssistant.fieldHeight / 2) {
				popup = ShowPopup (data.popupPrefab, data.popupShownPos2, data.popupHidePos2);
			} else {
				popup = ShowPopup (data.popupPrefab, data.popupShownPos, data.popupHidePos);
			}
			popup.ShowTextBox (data.popupText);

			// Only the highlighted pair may be swapped, in either order, until TutorRoutine clears
			// SwapChecker.
			AnimationAssistant.main.SwapChecker = (a, b) => {
				return (centerSlot.Slot.GetChip () == a && nearSlot.Slot.GetChip () == b) ||
				(centerSlot.Slot.GetChip () == b && nearSlot.Slot.GetChip () == a);
			};

			yield return StartCoroutine (WaitUntilMakeMove ());

			centerSlot.Collider.enabled = false;
			nearSlot.Collider.enabled = false;
			SetSceneDefault (popup, mask);

			yield return new WaitForSeconds (0.7f);

			inTask = false;
		}

		IEnumerator WaitActualRainbowRoutine()
		{
			while (true) {
				if (!GetRainbowPowerup ()) {
					yield return new WaitUntil (() => {
						return GetRainbowPowerup ();
					});
				}

				if (inTask) {
					yield return new WaitWhile (() => {
						return inTask;
					});
					// Waits one extra frame after inTask clears before checking the rainbow and
					// the flag again.
					yield return 0;
					continue;
				} else {
					break;
				}
			}
			inTask = true;
		}

		Bomb GetPumpkinPowerup()
		{
			// A pumpkin is a bomb with Radius 2 whose chip has id 23 and sits on a slot; the first
			// match is returned, or null.
			foreach (Bomb bomb in FieldAssistant.main.allBombs) {
				if (bomb && bomb.Radius == 2 && bomb.GetChip () && bomb.GetChip ().id == 23
					&& bomb.GetChip ().parentSlot) {
					return bomb;
				}
			}
			return null;
		}

		Rainbow GetRainbowPowerup()
		{
			foreach (Rainbow rainbow in FieldAssistant.main.allRainbows) {
				if (rainbow && rainbow.GetChip () && rainbow.GetChip ().parentSlot) {
					return rainbow;
				}
			}
			return null;
		}
	}
}
