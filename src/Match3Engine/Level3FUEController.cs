/*
 * Once the field is shown, runs a match lesson and then a text lesson in that order with hints and
 * slot colliders off, then turns both back on and finishes the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level3FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine ()
		{
			SessionAssistant.main.showHint = false;

			SetAllColliders (false);

			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});

			yield return StartCoroutine (MatchSlotsFUE ("FUE_Level3"));
			yield return StartCoroutine (ShowTextFUE ("FUE_Level3a"));

			SessionAssistant.main.showHint = true;

			SetAllColliders (true);

			FinishTutor ();
		}
	}
}
