/*
 * Runs a two-stage tutorial for a stone obstacle. First, the chips at the data's avail slots are
 * pinned with lockReplace while a popup explains the goal, and the routine waits for a move. It
 * then waits until some stone reaches level 1, freezes swaps, masks that stone's slot and waits
 * for a tap on the mask. Swaps are frozen by incrementing the session's matching and animate
 * counters, and the decrements after the click must match those increments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level101FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState data = LoadFUEStepData("FUE_Level101");
            List<Chip> lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);

            foreach (Chip c in lockedChips)
                c.lockReplace = true;

            yield return new WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            // The scale comes from the on-screen distance between two adjacent slots, so later
            // masks fit one slot at the current camera zoom.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            // The locks are released only after this wait returns. The null checks skip chips
            // destroyed by the move.
            yield return StartCoroutine(WaitUntilMakeMove(5));

            foreach (Chip c in lockedChips)
                if (c != null)
                    c.lockReplace = false;

            HidePopup(popup, 0.6f);

            //Player need to break stone
            data = LoadFUEStepData("FUE_Level101a");
            Stone damagedStone = null;

            // The loop retries until a damaged stone exists, the session can wait, and play is
            // active. If play stops after a stone is found, the loop starts over with colliders
            // re-enabled.
            while (true)
            {
                EnableSlotColliders();

                if (!HasDamagedStone(ref damagedStone))
                    yield return new WaitUntil(()=> HasDamagedStone(ref damagedStone));

                DisableSlotColliders();

                yield return new WaitUntil(() => SessionAssistant.main.CanIWait());

                if (!SessionAssistant.main.isPlaying)
                {
                    yield return new WaitUntil(() => SessionAssistant.main.isPlaying);
                    continue;
                }

                break;
            }

            //Block swap
            SessionAssistant.main.matching++;
            SessionAssistant.main.animate++;
            HUDController.DisableButtons();
            DisableSlotColliders();

            //Show stone hit
            centerSlot = damagedStone.slot;
            centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            // The mask is twice as wide as it is tall. It is centred on the damaged stone's slot,
            // which replaces the first centerSlot that was used only for scaling.
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale * 2, scale);
            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);
            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.25f);

            yield return StartCoroutine(WaitUntilClick(mask, 5));

            //Allow swap
            SessionAssistant.main.matching--;
            SessionAssistant.main.animate--;
            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if(arrow)
                Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            //close FUE window
            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            FinishTutor();
        }

        /// <summary>
        /// Scans the cached stones in order and stores the first one at level 1 in stone. The stone
        /// is written only on a hit, so a false result leaves the caller's value unchanged.
        /// </summary>
        private bool HasDamagedStone(ref Stone stone)
        {
            List<MonoBehaviour> stones = FieldAssistant.main.GetCachedItems(typeof(Stone));

            if (stones != null && stones.Count > 0)
            {
                foreach (Stone c in stones)
                {
                    if (c.level == 1)
                    {
                        stone = c;

                        return true;
                    }
                }
            }

            return false;
        }
    }
}
