/*
 * Disables colliders and hints, waits for the field to be shown, runs the inherited arrow-free
 * item showcase for FUE_Level103, then restores colliders and hints and finishes.
 */
using System.Collections;

namespace Match3Engine
{
    public class Level103FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            yield return StartCoroutine(ShowItemsWithoutArrows("FUE_Level103"));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
