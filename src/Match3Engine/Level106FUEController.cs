/*
 * Disables colliders and hints, waits for the field to be shown, runs the inherited
 * ShowItemsAtPosition routine on the FUE_Level106 asset, then re-enables colliders and hints and
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level106FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            yield return StartCoroutine(ShowItemsAtPosition("FUE_Level106"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
