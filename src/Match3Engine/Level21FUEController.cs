/*
 * Runs a two-stage booster tutorial as one coroutine. The first stage highlights the booster panel
 * button with a mask, a popup and an arrow until the player taps it. The second stage highlights
 * the swap booster button, grants three swap boosters, saves, and waits for the player to select
 * that booster. While the booster is in select mode, a loop shows a popup for each picked slot,
 * placed according to the slot's row, and ends once the swap booster count changes from the count
 * recorded at selection. Each stage loads its own step data by key, and HUD buttons, slot
 * colliders and hints come back only at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Match3Engine
{
	public class Level21FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;

			FUEStepFieldState fueData = LoadFUEStepData("FUE_Level21");

			DisableSlotColliders();
			HUDController.HiddenLockSwapBoosterButton(true);
			HUDController.DisableButtons();
			// HUD buttons are disabled again on every frame of this wait, not just once, so they
			// stay off until the field camera reports the field as shown.
			while (!FieldCamera.Instance.IsFieldShown)
			{
				HUDController.DisableButtons();
				yield return 0;
			}

			yield return new WaitForSeconds(0.6f);
			HUDController.DisableButtons();
			HUDController.Instance.BoosterPanelButton.interactable = true;

			// Read once here and reused when sizing the swap button mask further down.
			float mainScale = FieldCamera.GetFieldScale();
			RectTransform rt = HUDController.Instance.BoosterPanelButton.GetComponent<RectTransform>();
			// The button's rect center is taken to world space and then to a screen point through
			// the field camera; the mask and the arrow are both placed at that point.
			var pos = FieldCamera.Instance.camera.WorldToScreenPoint(rt.TransformPoint(rt.rect.center));
			UIImageMaskController maskScr = CreateMask(fueData.maskPrefab, (Vector2)pos, 1f, 1f, mainScale * 2f, mainScale, 1f);

			UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
			popup.ShowTextBox(fueData.popupText);
			yield return new WaitForSeconds(0.5f);

			GameObject arrow = FindAndInstantiateArrow("Arrow_Show", fueData.prefabs, pos, popup.transform.position, 0.15f);
			yield return StartCoroutine(WaitUntilClick(maskScr, 5f));

            HUDController.Instance.BoosterPanelButton.interactable = false;
            HidePopup(popup, 0.6f);
			HideMask(maskScr, 0.5f);
            if (arrow)
                Destroy(arrow);

            fueData = LoadFUEStepData("FUE_Level21a");

			yield return new WaitForSeconds(0.7f);
			HUDController.ShowBoosterButtons();
			HUDController.DisablePauseButton();
            HUDController.Instance.BoosterPanelButton.interactable = false;
            HUDController.Instance.HammerBoosterButton2.Interactable = false;

			yield return new WaitForSeconds(0.7f);

			rt = HUDController.Instance.SwapBoosterButton.Rect;
			pos = FieldCamera.Instance.camera.WorldToScreenPoint(rt.TransformPoint(rt.rect.center));
			maskScr = CreateMask(fueData.maskPrefab, (Vector2)pos, 1f, 1f, mainScale * 2f, mainScale, 1f);

			popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
			popup.ShowTextBox(fueData.popupText);
			yield return new WaitForSeconds(0.7f);

			arrow = FindAndInstantiateArrow("Arrow_Show", fueData.prefabs, pos, popup.transform.position, 0.15f);
			yield return new WaitForSeconds(0.7f);

			// Grants three swap boosters half a second apart, refreshing the booster buttons and
			// disabling the pause button again after each grant.
			for (int i = 0; i < 3; i++)
			{
				yield return new WaitForSeconds(0.5f);
				GameController.Instance.AddBooster(BoosterType.Swap, 1);
				HUDController.RefreshBoosterButtons();
				HUDController.DisablePauseButton();
			}

			// When the booster panel step is scheduled, currLevel is set to 0 and that step is
			// cleared; otherwise the entry for the current level is cleared, and the result is
			// saved right after.
			if (IsFUEScheduled(BOOST_PANEL_FUE))
			{
				currLevel = 0;
				ClearScheduledFUE(BOOST_PANEL_FUE);
			}
			else
				ClearScheduledFUE(currLevel);

			Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
			HUDController.HiddenLockSwapBoosterButton(false);

			yield return new WaitUntil(() => GameController.Instance.IsBoosterSelected(BoosterType.Swap));

			HUDController.Instance.SwapBoosterButton.Interactable = false;
			var booster = SessionAssistant.main.GetComponent<BoosterSwap>();
			// Read after the three grants, this count is the baseline: any later change to it ends
			// the slot selection loop.
			int boosterCount = GameController.Instance.GetBoosterCount(BoosterType.Swap);
			booster.SelectMode = true;
			booster.LockIfSelected = true;
			HidePopup(popup, 0.6f);
			HideMask(maskScr, 0.5f);
			if (arrow)
				Destroy(arrow);

			yield return new WaitForSeconds(0.5f);

            fueData = LoadFUEStepData("FUE_Level21b");

			EnableSlotColliders();

			// Both waits are built once and reused on every pass; the first yields until a slot is
			// selected, the second until the selection is cleared.
			var waitSelectSlot = new WaitWhile(()  => booster.SelectedSlot == null);
			var waitUnSelectSlot = new WaitUntil(() => booster.SelectedSlot == null);

            while (true)
			{
                yield return waitSelectSlot;
                
                // Checked right after a selection, so a selection that has already used the
                // booster exits without showing another popup.
                if (GameController.Instance.GetBoosterCount(BoosterType.Swap) != boosterCount)
                    break;

                // Only the selected slot's collider stays enabled while its popup is up.
                DisableSlotColliders();
                ControlAssistant.DisableUIOverlap();
                booster.SelectedSlot.GetComponent<Collider2D>().enabled = true;

                Vector2 popupShownPos = fueData.popupShownPos;
                Vector2 popupHidePos = fueData.popupHidePos;
                // Slots whose y is below half the field height use the second pair of popup
                // positions; for example, with a field height of 8, y values 0 to 3 take the
                // second pair and 4 to 7 the first.
                if (booster.SelectedSlot.y < FieldAssistant.fieldHeight / 2)
                {
                    popupShownPos = fueData.popupShownPos2;
                    popupHidePos = fueData.popupHidePos2;
                }

                popup = ShowPopup(fueData.popupPrefab, popupShownPos, popupHidePos);
                popup.ShowTextBox(fueData.popupText);

                yield return waitUnSelectSlot;
                EnableSlotColliders();
                HidePopup(popup, 0.6f);
                ControlAssistant.EnableUIOverlap();

				if (GameController.Instance.GetBoosterCount(BoosterType.Swap) != boosterCount) 
					break;
			}

			// Select mode and the lock are switched off only after the loop ends, before the
			// buttons and hints are restored.
			booster.SelectMode = booster.LockIfSelected = false;
			
			yield return new WaitForSeconds(0.7f);
			HUDController.EnableButtons();
            HUDController.Instance.HammerBoosterButton2.Interactable = true;
            HUDController.Instance.SwapBoosterButton.Interactable = true;
            SessionAssistant.main.showHint = true;
			FinishTutor();
		}
	}
}
