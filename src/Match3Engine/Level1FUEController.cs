/*
 * Runs the first-level tutorial as a fixed chain of inherited steps: three slot-matching steps, a
 * bomb tap, a fourth matching step, and a task-panel step with index 0, each using its own asset
 * key. Each step finishes before the next starts. Hints, and then colliders, come back only after
 * the whole chain.
 */
using System.Collections;

namespace Match3Engine
{
    public class Level1FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;
            SetAllColliders(false);

            yield return new UnityEngine.WaitUntil(() => MonoSingleton<FieldCamera>.Instance.IsFieldShown);

            yield return StartCoroutine(MatchSlotsFUE("FUE_Level1"));

            yield return StartCoroutine(MatchSlotsFUE("FUE_Level1a"));

            yield return StartCoroutine(MatchSlotsFUE("FUE_Level1b"));

            yield return StartCoroutine(TapBomb("FUE_Level1c"));

            yield return StartCoroutine(MatchSlotsFUE("FUE_Level1d"));

            yield return StartCoroutine(TaskPanelFUE("FUE_Level1l", 0));

            //close FUE window
            SessionAssistant.main.showHint = true;
            FinishTutor();
            SetAllColliders(true);
        }
    }
}
