/*
 * Disables all colliders and hints, waits for the field to show, runs the item display step keyed
 * "FUE_Level27", then restores colliders, HUD buttons and hints before finishing.
 */
using UnityEngine;
using System.Collections;

namespace Match3Engine
{
	public class Level27FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;

			SetAllColliders(false);
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

			yield return StartCoroutine(ShowItemsAtPosition("FUE_Level27"));
			SetAllColliders(true);

            HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;

            FinishTutor();
		}
	}
}
