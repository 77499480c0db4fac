/*
 * Blocks colliders and hints, waits for the field, runs ShowItemsAtPosition on FUE_Level11, then
 * restores colliders, re-enables HUD buttons and hints, and finishes.
 */
using System.Collections;

namespace Match3Engine
{
    public class Level11FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            yield return StartCoroutine(ShowItemsAtPosition("FUE_Level11"));

            SetAllColliders(true);
            HUDController.EnableButtons();

            SessionAssistant.main.showHint = true;
            FinishTutor();
        }
    }
}
