/*
 * After the field is shown, points out every chip of type Juice through ShowAllItems, then runs an
 * arrowless text step, keeping hints off until both are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level7FUEController : FUEController
    {
        private bool inTask;
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            SetAllColliders(false);
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            List<Chip> items = FieldAssistant.main.allChips.FindAll(x => x.chipType == "Juice");
            List<Vector3> itemPos = new List<Vector3>();
            // Each marker point sits half a world unit to the left of its chip's position.
            foreach (Chip item in items) itemPos.Add(item.transform.position + Vector3.left / 2);
            yield return StartCoroutine(ShowAllItems("FUE_Level7", itemPos));
            
            yield return StartCoroutine(ShowItemsWithoutArrows("FUE_Level7a"));

            SessionAssistant.main.showHint = true;
            FinishTutor();
        }
    }
}
