/*
 * Shows the level's item in a first masked step, then hands off to WaitBombNearCatRoutine, which
 * is started without yielding so play continues. That routine repeatedly waits through
 * Utils.WaitFor and then checks every cached Cat for a bomb chip near the slot holding the cat's
 * chip, using FindBombInRadius. When a match is found, it pauses cats, highlights the bomb's slot
 * with a popup placed according to the slot's row, and waits for a click. It then unpauses cats
 * and calls FinishTutor, which is not reached until some bomb comes near a cat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level557FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            
            // Showing item
            FUEStepFieldState data = LoadFUEStepData("FUE_Level557");
            DisableSlotColliders();
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            HUDController.DisableButtons();

            Slot centerSlot = FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y);
            Slot nearSlot = FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y);
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
            float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale, scale, 1f);
            
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);


            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.15f);

            yield return StartCoroutine(WaitUntilClick(mask));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            
            if (arrow != null) Destroy(arrow);

            yield return new WaitForSeconds(0.7f);

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            // Started rather than yielded, so the second step waits in the background during
            // normal play and reuses this step's mask scale.
            StartCoroutine(WaitBombNearCatRoutine(scale));
        }

        IEnumerator WaitBombNearCatRoutine(float scale)
        {
            // Waiting bomb appear
            FUEStepFieldState data = LoadFUEStepData("FUE_Level557a");
            List<MonoBehaviour> allCats = FieldAssistant.main.GetCachedItems(typeof(Cat));
            Cat needCat = null;
            Bomb needBomb = null;
            while (true)
            {
                yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.3f));

                foreach (Cat cat in allCats)
                {
                    // A cat chip without a parent slot is skipped. needBomb is reassigned for each
                    // cat and the loop breaks on the first hit, so after the scan it is non-null
                    // only when some cat has a bomb nearby.
                    Slot slot = cat.GetChip().parentSlot ? cat.GetChip().parentSlot.slot : null;
                    if (!slot) continue;
                    needBomb = FindBombInRadius(slot);
                    if (needBomb)
                    {
                        needCat = cat;
                        break;
                    }
                }
                if (needBomb == null)
                    yield return null;
                else
                    break;
            }
            // Cats are paused while the explanation is shown and released after the hide wait.
            Cat.Pause = true;

            DisableSlotColliders();
            HUDController.DisableButtons();
            SessionAssistant.main.showHint = false;

            Slot centerSlot = needBomb.GetChip().parentSlot.slot;
            Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
            UIImageMaskController mask = CreateMask(data.maskPrefab, centerSlotPos, 0f, 1f, scale, scale, 1f);

            // Chooses between two popup position pairs by the bomb slot's row. With fieldHeight 9
            // the threshold is 4 (or 4.5), so rows 0 to 4 use popupShownPos and popupHidePos, and
            // higher rows use the second pair.
            bool popupOnTop = centerSlot.y <= FieldAssistant.fieldHeight / 2;
            UIMatch3FUEWindow popup = ShowPopup(data.popupPrefab, popupOnTop ? data.popupShownPos : data.popupShownPos2, popupOnTop ? data.popupHidePos : data.popupHidePos2);
            popup.ShowTextBox(data.popupText);

            GameObject arrow = FindAndInstantiateArrow("Arrow_Show", data.prefabs, centerSlotPos, popup.transform.position, 0.15f);

            yield return StartCoroutine(WaitUntilClick(mask));

            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);
            if (arrow != null) Destroy(arrow);
            yield return new WaitForSeconds(0.7f);

            Cat.Pause = false;

            EnableSlotColliders();
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            FinishTutor();
        }

        /// <summary>
        /// Scans a 9 by 9 square of slot offsets, -4 to 4, around center, skipping coordinates with
        /// no slot. It returns the first Bomb in scan order whose straight-line distance in slot
        /// units is at most its Radius plus 2. Example: a bomb at offset (3, 3) is about 4.24 away,
        /// so it is rejected with Radius 2 (limit 4) and accepted with Radius 3 (limit 5). Bombs
        /// more than 4 slots away along either axis are never found, whatever their radius, and
        /// null is returned when nothing matches.
        /// </summary>
        Bomb FindBombInRadius(Slot center)
        {
            for (int a = -4; a <= 4; a++)
                for (int b = -4; b <= 4; b++)
                {
                    Slot near = FieldAssistant.main.GetSlot(center.x + a, center.y + b);
                    if (near && near.GetChip() && near.GetChip().powerup == Chip.PowerupType.Bomb)
                    {
                        Bomb bomb = near.GetChip().GetComponent<Bomb>();
                        if (Vector2.Distance(new Vector2(center.x, center.y), new Vector2(near.x, near.y)) <= bomb.Radius + 2)
                            return bomb;
                    }
                }
            return null;
        }
    }
}
