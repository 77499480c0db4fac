/*
 * Runs the hammer booster panel step with hints off, then restores hints, enables every collider
 * and finishes the tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level60FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            yield return StartCoroutine(BoosterPanelFUEHammer("FUE_Level60"));
            
            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
