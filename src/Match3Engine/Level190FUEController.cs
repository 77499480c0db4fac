/*
 * Runs a tap tutorial with pinned chips. Chips at the avail slots get lockReplace, slot colliders
 * and HUD buttons are disabled, and a wide mask and a popup mark the centre slot. After 0.8 s the
 * locks are lifted and an arrow points at the slot. The routine then waits for the mask click,
 * hides the visuals, and restores colliders, buttons and hints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level190FUEController : FUEController
    {
        private bool inTask;

        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState data = LoadFUEStepData("FUE_Level190");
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
            // The mask is twice as wide as it is tall. Its scale is taken from the on-screen
            // distance between the centre and near slots.
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale * 2, scale);
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            // The locks are released before the click wait, not after it, so chips can be replaced
            // again while the mask is still up. The null checks skip destroyed chips.
            foreach (Chip c in lockedChips)
                if (c != null)
                    c.lockReplace = false;

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.3f);

            yield return StartCoroutine(WaitUntilClick(mask, 4));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            //close FUE window
            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            FinishTutor();
        }
    }
}
