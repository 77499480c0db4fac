/*
 * Runs the swap booster panel step with hints off, then restores hints, enables every collider and
 * finishes the tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level9FUEController : FUEController
    {
        private bool inTask;
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            yield return StartCoroutine(BoosterPanelFUESwap("FUE_Level9"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
