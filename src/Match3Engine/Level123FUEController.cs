/*
 * Disables colliders and hints, waits for the field to be shown, runs the inherited arrow-free
 * item showcase for FUE_Level123, then re-enables colliders and hints and finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level123FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            yield return StartCoroutine(ShowItemsWithoutArrows("FUE_Level123"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
