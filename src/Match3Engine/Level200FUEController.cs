/*
 * Runs a bomb-tap tutorial that can defer itself. After the field appears it looks for a matching
 * bomb. If one is found, it waits for the session, masks the bomb's slot, places the popup
 * according to the slot's row, and waits for a tap. If no bomb is present, it tries to schedule
 * DEPTH_BOMB_FUE for later. A run that began with that step already scheduled clears the schedule
 * after a shown tap and sets currLevel to 0 before finishing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level200FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            // Read before anything else, so the flag reflects the schedule at entry and not
            // changes made later in this run.
            bool scheduledExtraFUE = IsFUEScheduled(DEPTH_BOMB_FUE);
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level200");

            HUDController.DisableButtons();
            DisableSlotColliders();

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            Bomb bomb = GetDepthBombPowerup();

            if (bomb != null)
            {
                // Yields a Utils.WaitWhile built from CanIWait and 0.5. The field can change
                // during this wait, so the bomb and its chip's slot are checked again below.
                Utils.WaitWhile wait_canWait500 = new Utils.WaitWhile(SessionAssistant.main.CanIWait, 0.5f);
                yield return wait_canWait500;

                // This early exit restores buttons, colliders and hints before finishing.
                if(bomb == null || bomb.GetChip() == null || bomb.GetChip().parentSlot == null)
                {
                    EnableSlotColliders();
                    HUDController.EnableButtons();
                    SessionAssistant.main.showHint = true;
                    AnimationAssistant.main.SwapChecker = null;
                    if (scheduledExtraFUE)
                        currLevel = 0;
                    FinishTutor();
                    yield break;
                }

                Slot centerSlot = bomb.GetChip().parentSlot.slot;
                Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
                // Here the scale comes from the field camera rather than from slot distances. The
                // mask is twice as wide as it is tall.
                float scale = FieldCamera.GetFieldScale();
                UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 1, 1, scale * 2, scale);
                UIMatch3FUEWindow popup;

                // Lower rows use the second position pair. For example, with fieldHeight 10, rows
                // 0 to 4 use popupShownPos2 and popupHidePos2, and rows 5 and up use the first
                // pair.
                if (centerSlot.y < FieldAssistant.fieldHeight / 2)
                    popup = ShowPopup(data.popupPrefab, data.popupShownPos2, data.popupHidePos2);
                else
                    popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);

                popup.ShowTextBox(data.popupText);
                yield return new WaitForSeconds(0.5f);
                GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.2f);

                yield return StartCoroutine(WaitUntilClick(mask, 5));

                HidePopup(popup, 0.6f);
                HideMask(mask, 0.5f);

                if (arrow)
                    Destroy(arrow);

                if (scheduledExtraFUE)
                    ClearScheduledFUE(DEPTH_BOMB_FUE);
            }
            else
            {
                TryScheduleFUE(DEPTH_BOMB_FUE);
            }
            
            yield return new WaitForSeconds(0.7f);
            
            //close FUE window
            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            AnimationAssistant.main.SwapChecker = null;

            // Both exits reset currLevel to 0 when the run began with the step scheduled.
            if (scheduledExtraFUE)
                currLevel = 0;

            FinishTutor();
        }

        /// <summary>
        /// Returns the first bomb that exists, has a chip with id 27, and whose chip has a parent
        /// slot; returns null when none match.
        /// </summary>
        private Bomb GetDepthBombPowerup()
        {
            //find bomb powerup
            foreach (Bomb b in FieldAssistant.main.allBombs)
            {
                if (b && b.GetChip() && b.GetChip().id == 27 && b.GetChip().parentSlot)
                    return b;
            }

            return null;
        }
    }
}
