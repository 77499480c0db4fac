/*
 * Once the field is shown, runs the base-class item display step without arrows for this level's
 * data, keeping hints off and all colliders disabled until it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level70FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            yield return StartCoroutine(ShowItemsWithoutArrows("FUE_Level70"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
