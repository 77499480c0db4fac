/*
 * Hides hints and disables all colliders, waits for the field to appear, runs the shared task
 * panel step for "FUE_Level23" with 40, then restores both.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine
{
	public class Level23FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;

			SetAllColliders(false);
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

			yield return StartCoroutine(TaskPanelFUE("FUE_Level23", 40));

			SetAllColliders(true);
			SessionAssistant.main.showHint = true;
			FinishTutor();
		}
	}
}
