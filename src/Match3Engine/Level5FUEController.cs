/*
 * Once the field is shown, runs two base-class tutorial steps in order, a text step and then a
 * slot-match step, keeping hints off and every collider disabled until both complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level5FUEController : FUEController
    {
        private bool inTask;
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            SetAllColliders(false);
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            yield return StartCoroutine(ShowTextFUE("FUE_Level5"));
            yield return StartCoroutine(MatchSlotsFUE("FUE_Level5a"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
