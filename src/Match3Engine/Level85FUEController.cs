/*
 * Once the field is shown, marks the world position of every slot that has a portal through
 * ShowAllItems with an angle argument of 90, then restores hints and colliders and finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Match3Engine
{
    public class Level85FUEController : FUEController
    {
        protected override IEnumerator TutorRoutine()
        {
            SessionAssistant.main.showHint = false;

            SetAllColliders(false);
            yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);

            // Showing portal
            List<Slot> portals = FieldAssistant.main.allSlots.FindAll(x => x.GetPortal() != null);
            // The capacity is preset to the portal count, since there is one position per portal.
            List<Vector3> pos = new List<Vector3>(portals.Count);
            foreach (Slot portal in portals)
                pos.Add(portal.transform.position);

            yield return StartCoroutine(ShowAllItems("FUE_Level85", pos, 90f));

            SessionAssistant.main.showHint = true;
            SetAllColliders(true);
            FinishTutor();
        }
    }
}
