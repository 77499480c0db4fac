/*
 * Points out one slot with a mask, a popup and an arrow, then waits for the player to tap the
 * mask. Chips from the step data's slot list keep lockReplace only for the first 0.8 seconds after
 * the popup appears. Slot colliders and HUD buttons stay off until the tap, then are restored
 * before the tutorial finishes.
 */
using Assets.Scripts.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Match3Engine
{
    public class Level237FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState fueData = LoadFUEStepData("FUE_Level237");
            var lockedChips = GetChipsFromAvailSlots(fueData.availSlotsPos);
            foreach (var c in lockedChips)
                c.lockReplace = true;

            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);

            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            // The on-screen gap between the two neighbouring slots sets the mask scale; here the
            // fifth mask argument is twice that scale.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

            var mask = CreateMask(fueData.maskPrefab, (Vector2)centerSlotPos, 0f, 1f, scale * 2f, scale, 1f);
            UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
            popup.ShowTextBox(fueData.popupText);

            yield return new WaitForSeconds(0.8f);
            foreach (var c in lockedChips)
                if (c) c.lockReplace = false;

            GameObject arrow = FindPrefabAndInstantiate("Arrow_Show", fueData.prefabs, UIMainController.Instance.windowsRoot);
            if (arrow)
            {
                // The arrow sits a quarter of the way from the slot toward the popup and is
                // rotated to the popup-to-slot angle plus 180 degrees. For a slot at (100, 100)
                // and a popup at (100, 500), vec is (0, -400), the angle is -90 + 180 = 90 degrees
                // and the position is (100, 200).
                Vector3 vec = (centerSlotPos - popup.transform.position);
                arrow.transform.position = Vector3.Lerp(centerSlotPos, popup.transform.position, 0.25f);
                arrow.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg + 180f);
                // Made the last sibling so it draws over the other children of the windows root.
                arrow.GetComponent<RectTransform>().SetAsLastSibling();
            }

            yield return StartCoroutine(WaitUntilClick(mask, 5f));
            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (arrow)
                Destroy(arrow);

            yield return new WaitForSeconds(0.7f);
            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            FinishTutor();
        }
    }
}
