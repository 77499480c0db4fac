/*
 * Waits until two orthogonally adjacent rainbow chips exist on the field, then walks the player
 * through swapping them. Slot colliders stay on during the wait so normal play can create the
 * pair, then go off while the game settles. The pair is looked up again, and the wait starts over
 * if the pair has vanished or the session is not playing. The found slots are ordered by y and
 * marked with a mask, swap arrows and a row-dependent popup, while a swap checker limits the move
 * to that pair until it is made.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level29FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;

			FUEStepFieldState fueData = LoadFUEStepData("FUE_Level29");

			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

			// These step data slots only measure the on-screen slot size for the mask scale; the
			// rainbows' slots replace them below.
			Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);

			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

			Rainbow rainbowA = null, rainbowB = null;
			var wait_canWait500 = new Utils.WaitWhile(SessionAssistant.main.CanIWait, 0.5f);
			while(true)
			{
				EnableSlotColliders();
				// If no pair exists yet, the routine waits until one appears, running the search
				// again each frame.
				if (!Get2Rainbows(ref rainbowA, ref rainbowB))
					yield return new WaitUntil(() => Get2Rainbows(ref rainbowA, ref rainbowB));
				DisableSlotColliders();

				yield return wait_canWait500;
				// After the settle wait the pair is searched again. A missing pair retries after
				// one frame, and a session that is not playing waits for play to resume and then
				// retries; otherwise the loop ends with rainbowA and rainbowB set.
				if (!Get2Rainbows(ref rainbowA, ref rainbowB)) yield return 0;
				else if (!SessionAssistant.main.isPlaying) yield return new WaitUntil(() => SessionAssistant.main.isPlaying);
				else break;
			}
			HUDController.DisableButtons();

			centerSlot = rainbowA.GetChip().parentSlot.slot;
			nearSlot = rainbowB.GetChip().parentSlot.slot;
			// Swapped so that centerSlot holds the smaller y, which the popup placement below
			// depends on.
			if (centerSlot.y > nearSlot.y)
			{
				Slot tmp = centerSlot;
				centerSlot = nearSlot;
				nearSlot = tmp;
			}
			
			centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2f;

			UIImageMaskController mask = CreateMask(fueData.maskPrefab, (Vector2)centerSlotPos, 1f, 1f, scale * 2, scale, 1f);
			GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs, null);
			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				if (centerSlot.y != nearSlot.y)
					swapImage.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			}

			UIMatch3FUEWindow popup;
			if (centerSlot.y < FieldAssistant.fieldHeight / 2)
			{
				popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos2, fueData.popupHidePos2);
			}
			else
			{
				popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
			}
			popup.ShowTextBox(fueData.popupText);

			AnimationAssistant.main.SwapChecker = (Chip a, Chip b) => centerSlot.GetChip() == a && nearSlot.GetChip() == b || centerSlot.GetChip() == b && nearSlot.GetChip() == a;
			centerSlot.GetComponent<Collider2D>().enabled = true;
			nearSlot.GetComponent<Collider2D>().enabled = true;

			yield return StartCoroutine(WaitUntilMakeMove());

			centerSlot.GetComponent<Collider2D>().enabled = false;
			nearSlot.GetComponent<Collider2D>().enabled = false;
			HidePopup(popup, 0.1f);
			HideMask(mask, 0.1f);
			if (swapImage) Destroy(swapImage);
			// Popup and mask hide quickly, then a 1.5 second wait passes before colliders, buttons
			// and hints return.
			yield return new WaitForSeconds(1.5f);

			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;
			AnimationAssistant.main.SwapChecker = null;
			FinishTutor();
		}

		/// <summary>
		/// Searches a copy of the rainbow list pair by pair, with i before j. It returns the first
		/// pair whose chips both have a parent slot, are not being destroyed, sit next to each
		/// other in the same row or column, and are in unlocked slots. For example, slots (3, 4)
		/// and (4, 4) match, while (3, 4) and (4, 5) are diagonal and do not. On false, the ref
		/// arguments are left unchanged.
		/// </summary>
		private bool Get2Rainbows(ref Rainbow rainbowA, ref Rainbow rainbowB)
		{
			var allRains = FieldAssistant.main.allRainbows;
			if (allRains.Count >= 2)
			{
				List<Rainbow> copyRains = allRains.ConvertAll(x => x);
				for (int i = 0; i < copyRains.Count - 1; i++)
				{
					for (int j = i + 1; j < copyRains.Count; j++)
					{
						// Skips a rainbow that appears twice in the list.
						if (copyRains[i] == copyRains[j]) continue;

						var chipA = copyRains[i].GetChip();
						var chipB = copyRains[j].GetChip();
						if (chipA.parentSlot && chipB.parentSlot && !chipA.destroing && !chipB.destroing)
						{
							if (Mathf.Abs(chipA.parentSlot.slot.x - chipB.parentSlot.slot.x) == 1 && chipA.parentSlot.slot.y == chipB.parentSlot.slot.y ||
								Mathf.Abs(chipA.parentSlot.slot.y - chipB.parentSlot.slot.y) == 1 && chipA.parentSlot.slot.x == chipB.parentSlot.slot.x)
							{
								if (FieldAssistant.main.IsSlotLocked(chipA.parentSlot.slot, false) || FieldAssistant.main.IsSlotLocked(chipB.parentSlot.slot, false))
									continue;

								rainbowA = copyRains[i];
								rainbowB = copyRains[j];
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
