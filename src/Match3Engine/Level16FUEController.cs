/*
 * Blocks colliders and hints, waits for the field, runs the inherited MatchSlotsFUE step with the
 * FUE_Level16 asset, then restores hints and colliders and finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class Level16FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            yield return StartCoroutine(MatchSlotsFUE("FUE_Level16"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
