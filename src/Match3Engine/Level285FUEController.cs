/*
 * Forces one specific swap between two slots named in the step data. Listed chips are locked with
 * lockReplace and all other slot colliders are disabled while a mask, a popup and a swap arrow
 * image mark the pair. A swap checker allows only that exchange, and after the move every change
 * is undone and the tutorial finishes.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Core;

namespace Match3Engine
{
	public class Level285FUEController : FUEController
	{
		protected override IEnumerator TutorRoutine()
		{
			SessionAssistant.main.showHint = false;
			FUEStepFieldState fueData = LoadFUEStepData("FUE_Level285");
			var lockedChips = GetChipsFromAvailSlots(fueData.availSlotsPos);
			foreach (var c in lockedChips)
				c.lockReplace = true;

			DisableSlotColliders();
			yield return new WaitUntil(() => FieldCamera.Instance.IsFieldShown);
            HUDController.DisableButtons();

			Slot centerSlot = FieldAssistant.main.GetSlot(fueData.centerSlotPos.x, fueData.centerSlotPos.y);
			Slot nearSlot = FieldAssistant.main.GetSlot(fueData.nearSlotPos.x, fueData.nearSlotPos.y);

			Vector3 centerSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(centerSlot.transform.position);
			Vector3 nearSlotPos = FieldCamera.Instance.camera.WorldToScreenPoint(nearSlot.transform.position);
			// One slot's on-screen size, measured as the distance between the two neighbouring
			// slot centers, sets the mask scale.
			float scale = CalcScaleForSlot(Vector3.Distance(centerSlotPos, nearSlotPos));

			// The swap image is centered between the two slots in world space and turned 90
			// degrees when the slots are in different rows.
			Vector3 centerOfSwap = (centerSlot.transform.position + nearSlot.transform.position) / 2f;
			GameObject swapImage = FindPrefabAndInstantiate("Arrows_Swap", fueData.prefabs, null);
			if (swapImage)
			{
				swapImage.transform.position = centerOfSwap;
				if (centerSlot.y != nearSlot.y)
					swapImage.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
			}

			var mask = CreateMask(fueData.maskPrefab, (Vector2)centerSlotPos, 0f, 1f, scale, scale, 1f);
			UIMatch3FUEWindow popup = ShowPopup(fueData.popupPrefab, fueData.popupShownPos, fueData.popupHidePos);
			popup.ShowTextBox(fueData.popupText);

			// Matches the two chips against the contents of both slots in either order; any other
			// swap is refused while this is set.
			AnimationAssistant.main.SwapChecker = (Chip a, Chip b) => centerSlot.GetChip() == a && nearSlot.GetChip() == b || centerSlot.GetChip() == b && nearSlot.GetChip() == a;
			centerSlot.GetComponent<Collider2D>().enabled = true;
			nearSlot.GetComponent<Collider2D>().enabled = true;

			yield return StartCoroutine(WaitUntilMakeMove());

			centerSlot.GetComponent<Collider2D>().enabled = false;
			nearSlot.GetComponent<Collider2D>().enabled = false;
			// Chips destroyed by the move fail Unity's object check and are skipped.
			foreach (var c in lockedChips)
				if (c) c.lockReplace = false;

			HidePopup(popup, 0.6f);
			HideMask(mask, 0.5f);
			if (swapImage) Destroy(swapImage);
			yield return new WaitForSeconds(0.7f);

			EnableSlotColliders();
			HUDController.EnableButtons();
			SessionAssistant.main.showHint = true;
			AnimationAssistant.main.SwapChecker = null;
			FinishTutor();
		}
	}
}
