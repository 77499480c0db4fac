/*
 * Plays one match lesson from "FUE_Level38" with hints and slot colliders turned off, after first
 * waiting for the field camera, then turns both back on and finishes the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level38FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine ()
		{
			SessionAssistant.main.showHint = false;

			SetAllColliders (false);

			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});

			yield return StartCoroutine (MatchSlotsFUE ("FUE_Level38"));

			SessionAssistant.main.showHint = true;

			SetAllColliders (true);

			FinishTutor ();
		}
	}
}
