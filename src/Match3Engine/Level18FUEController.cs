/*
 * Runs a guided-swap tutorial. Chips at the avail slots are pinned, a swap-arrows image is placed
 * between the centre and near slots, and a mask and popup highlight the pair. A SwapChecker on the
 * animation assistant accepts only a swap of those two slots' chips, in either order. Only those
 * two colliders are enabled while waiting for the move. Afterwards the locks, visuals, colliders,
 * buttons and hints are restored and the checker is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level18FUEController : FUEController
    {
        private bool inTask;

        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState data = LoadFUEStepData("FUE_Level18");
            List<Chip> lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);

            foreach (Chip c in lockedChips)
                c.lockReplace = true;

            DisableSlotColliders();

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            HUDController.DisableButtons();
            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            // World-space midpoint of the two slots; for example, slots at world (0,0) and (2,0)
            // give (1,0).
            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2f;

            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs);

            if (swapImage)
            {
                swapImage.transform.position = centerOfSwap;

                // Slots on different rows form a vertical pair, so the arrows image is turned 90
                // degrees. For example, grid (3,4) and (3,5) differ in y, so the image rotates.
                if(centerSlot.y != nearSlot.y)
                    swapImage.transform.localEulerAngles = new Vector3(0, 0, 90);
            }

            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale);
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            // The checker reads the slots' current chips at each call, so it follows whichever
            // chips occupy the two slots when a swap is attempted.
            AnimationAssistant.main.SwapChecker = (Chip a, Chip b) =>
            {
                return (centerSlot.GetChip() == a && nearSlot.GetChip() == b) ||
                       (centerSlot.GetChip() == b && nearSlot.GetChip() == a);
            };

            centerSlot.GetComponent<Collider2D>().enabled = true;
            nearSlot.GetComponent<Collider2D>().enabled = true;

            // The move wait starts only after both pair colliders are on; they are switched off
            // again right after the move.
            yield return StartCoroutine(WaitUntilMakeMove());

            centerSlot.GetComponent<Collider2D>().enabled = false;
            nearSlot.GetComponent<Collider2D>().enabled = false;

            foreach (Chip c in lockedChips)
                if (c != null)
                    c.lockReplace = false;

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage)
                Destroy(swapImage);

            yield return new WaitForSeconds(0.7f);

            //close FUE window
            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            // The checker is cleared last, so later swaps are not limited to this pair.
            AnimationAssistant.main.SwapChecker = null;

            FinishTutor();
        }
    }
}
