/*
 * Highlights one configured area with a mask whose first scale argument is doubled, shows popup
 * text, and waits for a click on the mask. It then restores slot colliders, HUD buttons and hints
 * and finishes. Chips in the step's available slots stay locked against replacement until 0.8 s
 * after the popup opens, with a null check for chips gone by then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level81FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            FUEStepFieldState data = LoadFUEStepData("FUE_Level81");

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
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale * 2f, scale, 1);

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);
            foreach (Chip c in lockedChips)
                if (c != null) c.lockReplace = false;

            GameObject arrow = FindPrefabAndInstantiate("Arrow_Show", data.prefabs, UIMainController.Instance.windowsRoot);
            if (arrow != null)
            {
                // The arrow sits a quarter of the way from the slot toward the popup and is
                // rotated by the popup-to-slot angle plus 180 degrees. With the popup directly to
                // the right of the slot, Atan2 returns 180, and the arrow gets 360, which is the
                // same as 0.
                Vector3 vec = centerSlotPos - popup.transform.position;
                arrow.transform.position = Vector3.Lerp(centerSlotPos, popup.transform.position, 0.25f);
                arrow.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg + 180f);
                // Drawn last among windowsRoot's children so the other windows there do not cover
                // it.
                arrow.GetComponent<RectTransform>().SetAsLastSibling();
            }

            yield return StartCoroutine(WaitUntilClick(mask));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow != null) Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;

            FinishTutor();
        }
    }
}
