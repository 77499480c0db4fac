/*
 * Runs a single-tap tutorial. Once the field is shown, HUD buttons and slot colliders are
 * disabled, and a square mask plus a popup highlight the centre slot from the data asset. After
 * 0.8 s an arrow appears and only that slot's collider is turned back on. The routine waits for a
 * click on the mask, hides the visuals, waits for the hide animations, and then restores
 * colliders, buttons and hints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level130FUEController : FUEController
    {
        private bool inTask;
        private bool _noMovesEvent;

        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState data = LoadFUEStepData("FUE_Level130");

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            HUDController.DisableButtons();
            DisableSlotColliders();
            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);

            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0, 1, scale, scale);
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);
            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.3f);
            // This is the only collider re-enabled, so the highlighted slot is the sole field
            // target during the click wait.
            centerSlot.GetComponent<Collider2D>().enabled = true;

            yield return StartCoroutine(WaitUntilClick(mask, 5f));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow)
                Destroy(arrow);

            // Waits 0.7 s, longer than the 0.6 s popup and 0.5 s mask hide durations above, before
            // input is restored.
            yield return new WaitForSeconds(0.7f);
            
            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            FinishTutor();
        }
    }
}
