/*
 * Teaches a level's item and its swap in three steps, each loaded from its own step data. The
 * first step highlights a masked area, briefly locks the chips in the step's available slots
 * against replacement, and waits for a click. The second step limits input to one pair of slots
 * and one allowed swap through AnimationAssistant.main.SwapChecker, and waits for that move. The
 * third step shows closing text around the same slot; input, buttons and hints are then restored
 * and FinishTutor is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level51FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            // Showing item
            FUEStepFieldState data = LoadFUEStepData("FUE_Level51");

            // lockReplace is set before the field is shown and cleared 0.8 s after the popup
            // appears. The null check on release covers chips destroyed in between.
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
            // The first of the two scale arguments is doubled here, while the later masks pass
            // scale for both.
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale * 2f, scale, 1);

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);
            foreach (Chip c in lockedChips)
                if (c != null) c.lockReplace = false;

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position);

            yield return StartCoroutine(WaitUntilClick(mask));

            HideMask(mask, 0.5f);
            if (arrow != null) Destroy(arrow);

            // Swapping slot
            data = LoadFUEStepData("FUE_Level51a");

            // Waits one frame after hiding the first mask before reading the second step's slots.
            yield return null;
            centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2;

            GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", data.prefabs, null);
            if (swapImage != null)
            {
                swapImage.transform.position = centerOfSwap;
                // Slots in different rows form a vertical pair, so the swap arrows are turned 90
                // degrees. They are placed at the world-space midpoint of the two slots.
                if (centerSlot.y != nearSlot.y) swapImage.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
            }

            mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale, scale, 1);
            // Moves the popup to the end of its parent's children so it draws above the mask just
            // created.
            popup.GetComponent<RectTransform>().SetAsLastSibling();

            // Accepts a swap only between the chips now in these two slots, in either order. Only
            // these two colliders are enabled, so no other slot can start a move.
            AnimationAssistant.main.SwapChecker = (a, b) =>
            {
                return (centerSlot.GetChip() == a && nearSlot.GetChip() == b) || (centerSlot.GetChip() == b && nearSlot.GetChip() == a);
            };
            centerSlot.GetComponent<Collider2D>().enabled = true;
            nearSlot.GetComponent<Collider2D>().enabled = true;

            yield return StartCoroutine(WaitUntilMakeMove());

            centerSlot.GetComponent<Collider2D>().enabled = false;
            nearSlot.GetComponent<Collider2D>().enabled = false;

            // Cleared after the move so later swaps on the level are no longer limited to this
            // pair.
            AnimationAssistant.main.SwapChecker = null;

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage != null) Destroy(swapImage);

            yield return new WaitForSeconds(0.8f);

            // Swapping info
            data = LoadFUEStepData("FUE_Level51b");
            // Reuses the screen position of the second step's center slot, with 0.5 instead of 0
            // as the third mask argument.
            mask = CreateMask(data.maskPrefab, centerSlotPos, 0.5f, 1f, scale, scale, 1);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return StartCoroutine(WaitUntilClick(mask));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;

            FinishTutor();
        }
    }
}
