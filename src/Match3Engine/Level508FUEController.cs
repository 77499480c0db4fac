/*
 * Walks the player through two tutorial steps on this level. TutorRoutine disables slot colliders
 * and HUD buttons, highlights one configured slot with a mask, popup text and arrow, and waits for
 * a click on the mask before restoring input. It then starts WaitRollerChargedRoutine without
 * yielding to it, so play resumes while that routine checks every frame for a charged Roller. When
 * one appears, the routine pauses roller crushing, repeats the highlight around that roller's
 * slot, and only then calls FinishTutor, so the tutorial stays open until some roller is charged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level508FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            // Showing item
            FUEStepFieldState data = LoadFUEStepData("FUE_Level508");
            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            // The scale comes from the on-screen distance between two neighbouring slots, so it
            // follows the current camera framing. It is passed to the second step so both masks
            // use the same size.
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale, scale, 1f);

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);


            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.15f);

            yield return StartCoroutine(WaitUntilClick(mask));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (arrow != null) Destroy(arrow);

            // Colliders, buttons and hints come back only after this wait, which is longer than
            // the 0.6 and 0.5 given to the hide calls just before.
            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            // Started rather than yielded, so TutorRoutine ends here while the follow-up step
            // keeps running on this component.
            StartCoroutine(WaitRollerChargedRoutine(scale));
        }

        IEnumerator WaitRollerChargedRoutine(float scale)
        {
            FUEStepFieldState data = LoadFUEStepData("FUE_Level508a");
            // The roller list is fetched once. The loop rescans it each frame, and the first
            // roller in list order with charged set wins.
            List<MonoBehaviour> allRollers = FieldAssistant.main.GetCachedItems(typeof(Roller));
            Roller chargedRoller = null;
            while (true)
            {
                foreach (Roller r in allRollers)
                {
                    if (r.charged)
                    {
                        chargedRoller = r;
                        break;
                    }
                }
                if (chargedRoller == null)
                    yield return null;
                else
                    break;
            }
            // Set before the highlight so the charged roller is held while the player reads. It is
            // cleared again after the hide wait.
            Roller.PauseCrushing = true;

            DisableSlotColliders();
            HUDController.DisableButtons();
            SessionAssistant.main.showHint = false;

            Slot centerSlot = FieldAssistant.main.GetSlot(chargedRoller.slot.x, chargedRoller.slot.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale, scale, 1f);

            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);
            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.15f);

            yield return StartCoroutine(WaitUntilClick(mask));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (arrow != null) Destroy(arrow);
            yield return new WaitForSeconds(0.7f);

            Roller.PauseCrushing = false;

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            FinishTutor();
        }
    }
}
