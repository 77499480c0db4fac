/*
 * Runs a scripted match-three tutorial as a chain of coroutines. TutorRoutine turns off hints and
 * slot colliders, waits for the field camera, plays a fixed sequence of lesson steps, then
 * restores input and hints and calls FinishTutor. The last step, UseFruitFUE, waits for a rainbow
 * powerup on the board, picks a neighbouring chip, and limits the player to swapping exactly that
 * pair. WaitActualRainbowRoutine and the inTask flag make the rainbow lesson claim the screen
 * before it runs and release it when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level2FUEController : FUEController
	{
		/// <summary>
		/// True while a rainbow lesson owns the screen; WaitActualRainbowRoutine sets it, and
		/// UseFruitFUE clears it when it ends or retries.
		/// </summary>
		private bool inTask = false;

		protected override IEnumerator TutorRoutine ()
		{
			SessionAssistant.main.showHint = false;
			SetAllColliders (false);

			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});

			yield return StartCoroutine (MatchSlotsFUE ("FUE_Level2"));
			yield return StartCoroutine (TapBomb ("FUE_Level2a"));
			yield return StartCoroutine (MatchSlotsFUE ("FUE_Level2b"));
			yield return StartCoroutine (MatchSlotsFUE ("FUE_Level2c"));
			yield return StartCoroutine (MatchSlotsFUE ("FUE_Level2d"));
			yield return StartCoroutine (UseFruitFUE ("FUE_Level2g"));

			SetAllColliders (true);
			HUDController.EnableButtons ();
			SessionAssistant.main.showHint = true;

			// Clears the swap filter that UseFruitFUE installed, so every swap is allowed again.
			AnimationAssistant.main.SwapChecker = null;
			FinishTutor ();
		}

		IEnumerator UseFruitFUE (string levelName)
		{
			// Only collecting goals with an id below 6 go in this list; the same list filters
			// energy spending and the neighbour search.
			List<int> collectList = new List<int> ();
			foreach (CollectLevelLogic.CollectingProgressData collect in SessionAssistant.logic.Collecting) {
				if (collect.id < 6) {
					collectList.Add (collect.id);
				}
			}
			// While the lesson waits for the rainbow, energy is spent only on unlocked slots whose
			// chip is one of those goal chips; the filter is removed once a rainbow is found.
			SessionAssistant.logic.SpentEnergyExternalPredicate = (x) => {
				return !FieldAssistant.main.IsSlotLocked (x, false) && x.GetChip () != null &&
					collectList.Contains (x.GetChip ().id);
			};


			HUDController.EnableButtons ();

			//fue
			SetFUEData ("FUE_Level4d");
			yield return new WaitForSeconds (0.7f);


			// Returns only after a rainbow sits on a slot and inTask was free; inTask is true from
			// then on.
			yield return StartCoroutine (WaitActualRainbowRoutine ());


			DisableSlotColliders ();
			SessionAssistant.logic.SpentEnergyExternalPredicate = null;

			Rainbow rainbow = GetRainbowPowerup ();

			// The pair is kept in the centerSlot and nearSlot fields rather than locals, and the
			// helpers GetScale, GetCenterOfSwap and GetArrowRotation take no arguments, so they
			// are called only after both fields are set.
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
				// The second pass accepts any chip in an unlocked neighbour.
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

			// No usable neighbour yet: give inTask back and run the lesson again for a later rainbow.
			if (nearSlot == null) {
				inTask = false;
				// Waiting one frame before restarting means the retry does not recurse within the
				// same frame.
				yield return null;
				yield return StartCoroutine (UseFruitFUE (levelName));
				yield break;
			}

			HUDController.DisableButtons ();

			//show my fue
			centerSlot.Collider.enabled = true;
			nearSlot.Collider.enabled = true;

			float scale = GetScale ();
			SetSwapImage (GetCenterOfSwap (), scale, GetArrowRotation ());

			mask = CreateMask (data.maskPrefab, powerupScreenPos, 1, 1, 2, scale);
			// A same-row pair flips the mask axes, and mirrorY then faces the mask toward the
			// neighbour: a neighbour at x+1 sets mirrorY true, one at x-1 sets it false.
			mask.flipXY = nearSlot.Slot.y == centerSlot.Slot.y;
			if (mask.flipXY) {
				mask.mirrorY = nearSlot.Slot.x > centerSlot.Slot.x;
			} else {
				mask.mirrorY = nearSlot.Slot.y > centerSlot.Slot.y;
			}
			mask.ApplyParams ();

			// The integer half of fieldHeight picks the popup placement: with fieldHeight 9 the
			// split is at 4, so rows 0 to 3 use the second shown and hidden positions.
			if (centerSlot.Slot.y < FieldAssistant.fieldHeight / 2) {
				popup = ShowPopup (data.popupPrefab, data.popupShownPos2, data.popupHidePos2);
			} else {
				popup = ShowPopup (data.popupPrefab, data.popupShownPos, data.popupHidePos);
			}
			popup.ShowTextBox (data.popupText);

			// Only a swap of the two highlighted chips passes, in either order.
			AnimationAssistant.main.SwapChecker = (a, b) => {
				return (centerSlot.Slot.GetChip () == a && nearSlot.Slot.GetChip () == b) ||
				(centerSlot.Slot.GetChip () == b && nearSlot.Slot.GetChip () == a);
			};

			yield return StartCoroutine (WaitUntilMakeMove ());

			centerSlot.Collider.enabled = false;
			nearSlot.Collider.enabled = false;
			SetSceneDefault (popup, mask);

			yield return new WaitForSeconds (0.7f);

			// inTask is released only after the pause, so a waiting WaitActualRainbowRoutine
			// cannot claim it while the popup is still hiding.
			inTask = false;
		}

		/// <summary>
		/// Loops until a rainbow is on the board and inTask is free, checking both again after
		/// every wait, and then claims inTask.
		/// </summary>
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
			foreach (Bomb bomb in FieldAssistant.main.allBombs) {
				if (bomb && bomb.Radius == 2 && bomb.GetChip () && bomb.GetChip ().id == 23
					&& bomb.GetChip ().parentSlot) {
					return bomb;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first rainbow whose chip sits on a slot, or null; Unity's object truth test
		/// also skips destroyed entries.
		/// </summary>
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
