/*
 * Runs the first-time tutorial step for timed levels as a coroutine. It turns off hints and slot
 * input and waits for the field to be shown. It then masks the area just below the time-left
 * label, shows the step's popup text and an arrow, and waits through WaitUntilClick on the mask.
 * Afterwards it hides everything, restores input and hints, and sets IsFinished.
 */
using System.Collections;
using Match3Level;
using UnityEngine;

namespace Match3Engine
{
    public class TimeLevelFUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            FUEStepFieldState stepData = LoadFUEStepData("FUE_TimeLevel");

            DisableSlotColliders();

            yield return new WaitUntil(()=>MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            HUDController.DisableButtons();
            
            RectTransform movesRect = MonoSingleton<HUDController>.Instance.ProgressPanel.TimeLeftLabel.rectTransform;
            // The mask centre is 40 units below the label's rect centre in local space, converted
            // to world space and then to screen coordinates through the field camera.
            Vector3 maskPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(movesRect.TransformPoint(movesRect.rect.center + Vector2.down * 40));
            float scale = FieldCamera.GetFieldScale();
            var mask = CreateMask(stepData.maskPrefab, maskPos, 0.5f, 1f, 2 * scale, scale, 1f);
            var popup = ShowPopup(stepData.popupPrefab, stepData.popupShownPos, stepData.popupHidePos);
            popup.ShowTextBox(stepData.popupText);
            yield return new WaitForSeconds(0.5f);
            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", stepData.prefabs, maskPos, popup.transform.position, 0.2f);

            yield return StartCoroutine(WaitUntilClick(mask, 3f));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if(arrow) Destroy(arrow);
            
            yield return new WaitForSeconds(0.5f);

            EnableSlotColliders();
            HUDController.EnableButtons();
            SessionAssistant.main.showHint = true;
            IsFinished = true;
            yield break;
        }
    }
}
