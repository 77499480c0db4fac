/*
 * Handles the swap booster, which forces the next swap and charges the booster once a move has
 * completed. While enabled, it listens for slot press start and end from ControlAssistant.
 * Pressing a slot shows a mask built from how many neighbours can be swapped with it, rotated or
 * mirrored to fit. In parallel, SwapRoutine keeps AnimationAssistant.forceSwap on until both
 * EventCount and MovesCount change, then uses up the booster and refreshes the HUD. OnDisable
 * unsubscribes, removes the mask, clears the selection and stops the routine.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

namespace Match3Engine
{
	/// <summary>
	/// Booster swap. Swap element.
	/// </summary>
	public class BoosterSwap : MonoBehaviour
	{
		/// <summary>
		/// OnSelectSlotChange fires only when the selected slot actually changes, including when it
		/// is cleared to null.
		/// </summary>
		public Action<Slot> OnSelectSlotChange;

		public bool SelectMode;
		public bool LockIfSelected;
		Slot _selectedSlot;
		public Slot SelectedSlot
		{
			get { return _selectedSlot; }
			private set 
			{
				if (_selectedSlot != value)
				{
					_selectedSlot = value;
					if (OnSelectSlotChange != null)
						OnSelectSlotChange(_selectedSlot);
				}
			}
		}

		UIImageMaskController _currentMask;
		Coroutine _currSwapRoutine;
		
		/// <summary>
		/// _selected is true between a press start and the matching release. _selector is true
		/// after the first release in SelectMode, while the slot stays selected.
		/// </summary>
		bool _selector;
		bool _selected;

		float _scale = 1;
		//-----------------------------------------------------------------------------------------

		void OnEnable()
		{
			ControlAssistant.OnPressStartSlot += OnPressStartSlotHandler;
			ControlAssistant.OnPressEndSlot += OnPressEndSlotHandler;

			_currSwapRoutine = StartCoroutine(SwapRoutine());

			// The field scale is read once on enable and is the scale the mask shrinks to.
			_scale = FieldCamera.GetFieldScale();
		}
		
		void OnDisable()
		{
			ControlAssistant.OnPressStartSlot -= OnPressStartSlotHandler;
			ControlAssistant.OnPressEndSlot -= OnPressEndSlotHandler;

			// StopAllCoroutines ends SwapRoutine before it can clear forceSwap, so forceSwap is
			// reset here as well.
			AnimationAssistant.main.forceSwap = false;
			if (_currentMask)
				Destroy(_currentMask.gameObject);

			SelectedSlot = null;			
			_currSwapRoutine = null;
			
			_selector = _selected = false;
			StopAllCoroutines();
		}

		
		void OnPressStartSlotHandler(Slot slot)
		{		
			// Presses on locked slots, empty slots, or chips with lockSwap set are ignored.
			if (!slot || FieldAssistant.main.IsSlotLocked(slot)) return;
			if (!slot.GetChip() || slot.GetChip().lockSwap) return;
			
			// A second press while one is already held is ignored.
			if (_selected)
			{
				return;
			}
			
			_selected = true;
			
			// In SelectMode, pressing the already selected slot keeps its mask, and the following
			// release clears the selection.
			if (SelectMode && SelectedSlot == slot && _selector)
			{
				return;
			}
			
			if (_selector && _currentMask)
				Destroy(_currentMask.gameObject);
			
			_selector = false;
			
			var validSlots = 0;
			// A neighbour counts only if it exists, is not locked, and holds a chip that allows
			// swapping.
			var hasLeft = 	slot.leftSlot 	 != null && !FieldAssistant.main.IsSlotLocked(slot.leftSlot) 	 && slot.leftSlot.GetChip() 	 && !slot.leftSlot.GetChip().lockSwap;
			var hasRight = 	slot.rightSlot	 != null && !FieldAssistant.main.IsSlotLocked(slot.rightSlot) 	 && slot.rightSlot.GetChip() 	 && !slot.rightSlot.GetChip().lockSwap;
			var hasUp = 	slot.topSlot 	 != null && !FieldAssistant.main.IsSlotLocked(slot.topSlot) 	 && slot.topSlot.GetChip() 		 && !slot.topSlot.GetChip().lockSwap;
			var hasDown = 	slot.bottomSlot  != null && !FieldAssistant.main.IsSlotLocked(slot.bottomSlot)  && slot.bottomSlot.GetChip() 	 && !slot.bottomSlot.GetChip().lockSwap;
				
			if (hasLeft) 	validSlots++;
			if (hasRight) 	validSlots++;
			if (hasUp) 		validSlots++;
			if (hasDown) 	validSlots++;
			
			if (validSlots == 0)
			{
				_selected = false;
				return;
			}
			
			// Two neighbours at a right angle use mask 5. An opposite pair, left and right or up
			// and down, keeps mask 2. For example, left and up gives 5.
			if (validSlots == 2)
			{
				if ( hasLeft && hasUp || hasUp && hasRight || hasDown && hasRight || hasDown && hasLeft)
				{
					validSlots = 5;
				}
			}
			
			SelectedSlot = slot;
			
			// The prefab is chosen by count, so the masks used are SwapMask1 to SwapMask5.
			var maskPrefab = ResourceManager.GetResource<GameObject>("UI/Match3/SwapMask/SwapMask"+validSlots);
			var pos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(slot.transform.position);
			// The mask fades from 0.5 to full opacity and shrinks from 1.2 times to 1 times the
			// field scale over 0.4 s.
			_currentMask = CreateMask(maskPrefab, pos, 0.5f, 1f, _scale*1.2f, _scale, 0.4f);
			
			// A single top neighbour needs no flags; the other single directions are reached by
			// flipXY and mirrorY.
			if (validSlots == 1)
			{
				if (hasLeft)
				{
					_currentMask.flipXY = true;
					_currentMask.mirrorY = true;
				}
				else if (hasRight)
				{
					_currentMask.flipXY = true;
				}
				else if (hasDown)
				{
					_currentMask.mirrorY = true;
				}
			}
			
			if (validSlots == 2 && hasLeft)
			{
				_currentMask.flipXY = true;
			}
			
			// Three neighbours with the right one missing need no flags; each other missing side
			// gets its own flip or mirror.
			if (validSlots == 3)
			{
				if (!hasLeft)
				{
					_currentMask.mirrorX = true;
				}
				else if (!hasUp)
				{
					_currentMask.flipXY = true;
				}
				else if (!hasDown)
				{
					_currentMask.flipXY = true;
					_currentMask.mirrorX = true;
				}
			}
			
			// The left-and-up corner needs no flags; the other corners are mirrored from it.
			if (validSlots == 5)
			{
				if (hasRight && hasUp)
				{
					_currentMask.mirrorX = true;
				}
				else if (hasRight && hasDown)
				{
					_currentMask.mirrorX = true;
					_currentMask.mirrorY = true;
				}
				else if (hasLeft && hasDown)
				{
					_currentMask.mirrorY = true;
				}
			}
			
			// The flags set above take effect only once ApplyParams runs.
			_currentMask.ApplyParams();
		}
		
		void OnPressEndSlotHandler(Slot slot)
		{
			// A release counts only on the selected slot and only while a press is active.
			if (SelectedSlot != slot) 
			{
				return;
			}
			
			if (!_selected) 
			{
				return;
			}
			
			_selected = false;
			
			// In SelectMode the first release keeps the mask and enters selector state instead of
			// clearing it.
			if (SelectMode && !_selector)
			{
				_selector = true;
				return;
			}
			
			// With LockIfSelected set, the selection and mask stay after release.
			if (LockIfSelected)
				return;
			
			SelectedSlot = null;
			
			_selector = false;
			
			if (_currentMask)
			{
				Destroy(_currentMask.gameObject);	
			}
		}
		
		UIImageMaskController CreateMask(GameObject prefab, Vector2 pos, float fromOpacity, float toOpacity, float fromScale, float toScale, float duration=1)
		{

			var mask = Instantiate(prefab).GetComponent<UIImageMaskController>();
			// The mask is parented under the popups container of the "Match3PopupsRoot" window,
			// keeping its local transform.
			mask.transform.SetParent(UIMainController.Instance.GetWindow("Match3PopupsRoot").ContainerForPopups, false);
			mask.position = pos;
			mask.scale = Vector2.one * fromScale;
			mask.opacity = fromOpacity;
			// A tween is created only when the start and end values differ, and each tween step
			// calls ApplyParams again.
			if (fromOpacity != toOpacity)
			{
				DOTween.To(() => mask.opacity, x => 
				           {
							mask.opacity = x;
							mask.ApplyParams();
						  }, toOpacity, duration);
			}
			if (fromScale != toScale)
			{
				DOTween.To(() => mask.scale.x, x => 
				           {
							mask.scale.x = mask.scale.y = x;
							mask.ApplyParams();
						  }, toScale, duration);
			}
			return mask;
		}

		IEnumerator SwapRoutine()
		{
			// The routine waits through Utils.WaitFor on SessionAssistant.main.CanIWait before
			// reading the baseline counters.
			yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));
			
			var currentEventCount = SessionAssistant.EventCount;
            var currentMovesCount = SessionAssistant.MovesCount;

			AnimationAssistant.main.forceSwap = true;
			// The loop keeps going while either counter is unchanged, so it ends only after both
			// EventCount and MovesCount have advanced.
			while (currentEventCount == SessionAssistant.EventCount || currentMovesCount == SessionAssistant.MovesCount)
			{
				yield return 0;	
			}
			AnimationAssistant.main.forceSwap = false;
			
		    SessionAssistant.MovesCount++;
		    // UseBooster's result decides only whether analytics are recorded; the booster is
		    // deselected either way.
		    if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Swap))
		        SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Swap);
			
			MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Swap);
			
			// First-move processing runs only if the session has not recorded a first move yet.
			if (!SessionAssistant.logic.IsFirstMoveMaked)
				SessionAssistant.logic.ProcessFirstMove();
			
			HUDController.RefreshBoosterButtons();
			
			_currSwapRoutine = null;
		}
	}
}
