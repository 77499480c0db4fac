/*
 * Collects the world position of every slot that has a right wall and passes the list to
 * ShowAllItems for "FUE_Level48"; hints and slot colliders stay off until that step returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class Level48FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine ()
		{
			SessionAssistant.main.showHint = false;
			SetAllColliders (false);

			yield return new WaitUntil (() => {
				return FieldCamera.Instance.IsFieldShown;
			});

			List<Slot> walls = FieldAssistant.main.allSlots.FindAll ((x) => {
				return x.rightWall;
			});
			List<Vector3> pos = new List<Vector3> (walls.Count);
			foreach (Slot wall in walls) {
				pos.Add (wall.transform.position);
			}
			yield return StartCoroutine (ShowAllItems ("FUE_Level48", pos));

			SessionAssistant.main.showHint = true;
			SetAllColliders (true);
			FinishTutor ();
		}
	}
}
