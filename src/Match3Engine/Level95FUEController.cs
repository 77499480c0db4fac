/*
 * Highlights one configured area with a mask sized scale * 2 by scale * 1.1, shows popup text and
 * an arrow, and waits for a click on the mask before restoring input and finishing. Chips in the
 * step's available slots stay locked against replacement until 0.8 s after the popup appears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level95FUEController : FUEController
    {
        private bool inTask;
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            // Showing item
            FUEStepFieldState data = LoadFUEStepData("FUE_Level95");

            List<Chip> lockedChips = GetChipsFromAvailSlots(data.availSlotsPos);
            foreach (Chip c in lockedChips)
                c.lockReplace = true;

            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale * 2f, scale * 1.1f, 1f);

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);
            // The null check skips chips destroyed during the 0.8 s wait.
            foreach (Chip c in lockedChips)
                if (c != null) c.lockReplace = false;

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.25f);

            // Passes 4f as an extra argument to WaitUntilClick, where this file's sibling steps
            // pass only the mask. The hide calls run only after this coroutine returns.
            yield return StartCoroutine(WaitUntilClick(mask, 4f));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow != null) Destroy(arrow);

            // Colliders, buttons and hints return only after this wait, which is longer than the
            // 0.6 and 0.5 passed to the hide calls.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;

            FinishTutor();
        }
    }
}
