/*
 * Keeps star-berry chips spawning until the level's collection targets for them can be met.
 * Initialize reads up to two star goals into tasks, places one berry for each active task, and
 * takes the collecting progress once session logic signals it has initialized. Update runs on the
 * first frame and after each change in move count. For each task below its on-field cap and still
 * short of its target, it registers an extra chip with ChipSet and subscribes to
 * SlotGenerator.OnChipGenerated. Whenever the berry count changes, the handler withdraws chips
 * that are capped or no longer needed, and it unsubscribes once no task needs more.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class BerryWithStarMiniLogic : LevelMiniLogic
	{
		public class TaskData
		{
			public int id;
			public int colorId;
			public int bornChance;
			public int maxOnField;
		}

		/// <summary>
		/// A first star goal with this colour id switches on collect-all mode and makes Initialize
		/// return before any task is created.
		/// </summary>
		private const int COLORING_BERRY = 47;
		/// <summary>
		/// Subtracted from a goal's fruit id to get the chip colour id that GetBerriesCount
		/// compares; e.g. goal id 43 gives colour 3.
		/// </summary>
		private const int FRUIT_BERRY_OFFSET = 40;

		/// <summary>
		/// Static, so its value outlives this instance; ResetAll and OnDestroy set it back to
		/// false.
		/// </summary>
		public static bool CollectAllBerries = false;

		private List<TaskData> tasks;

		/// <summary>
		/// The handler compares its Count with _berriesCount to see whether berries appeared or
		/// vanished since the last check.
		/// </summary>
		private List<MonoBehaviour> _berries;
		private CollectLevelLogic.CollectingProgressData[] _collecting;

		/// <summary>
		/// True while ChipGenerationHandler is subscribed; it stops Update from subscribing the
		/// handler a second time.
		/// </summary>
		private bool _waitForGeneration;
		private int _berriesCount;

		/// <summary>
		/// Move count seen on the last processed frame; Update does its work only when
		/// SessionAssistant.MovesCount differs from it or on the first frame.
		/// </summary>
		private int _prevMovesCount = -1;

		private bool _initial = false;

		/// <summary>
		/// Marks this logic complete at once; tasks with chance 0 stay in the list but are skipped
		/// by every loop below.
		/// </summary>
		public override void Initialize(Match3Level.FieldData fd)
		{
			base.Initialize(fd);

			tasks = new List<TaskData>();
			_berries = FieldAssistant.main.ForceCachedItemsList(typeof(BerryWithStar));
			_berriesCount = _berries.Count;

			_complete = true;
			_initial = true;

            // In collect-all mode no tasks exist, so Update and the handler find nothing to do.
            if (fd.starGoal1.colorId == COLORING_BERRY)
            {
                CollectAllBerries = true;
                return;
            }

            // If both goals have chance 0, or goal 2 is absent and goal 1 has chance 0, tasks
            // stays empty.
            if(fd.starGoal1.chance == 0 && (fd.starGoal2 == null || fd.starGoal2.chance == 0))
                return;

			tasks.Add(new TaskData() 
            {
                bornChance = fd.starGoal1.chance, 
                maxOnField = fd.starGoal1.maxOnField,
				id = fd.starGoal1.colorId, 
				colorId = fd.starGoal1.colorId - FRUIT_BERRY_OFFSET
            }
        );


			if(fd.starGoal2 != null) 
				tasks.Add(new TaskData () {
                    bornChance = fd.starGoal2.chance,
					maxOnField = fd.starGoal2.maxOnField,
					id = fd.starGoal2.colorId, 
					colorId = fd.starGoal2.colorId - FRUIT_BERRY_OFFSET
                }
            );


			// Places one berry for each active task that has none on the field; if no slot is
			// free, AddBerryInRandPos returns false and nothing is placed.
			foreach (var task in tasks)
			{
				if (task.bornChance == 0) { continue; }

				if (GetBerriesCount(task.colorId) < 1)
					AddBerryInRandPos(task.colorId);
			}

			// Collecting is read only after session logic signals initialization, and Update and
			// the handler both iterate _collecting.
			SessionAssistant.logic.OnInitialized = () =>
			{
				_collecting = SessionAssistant.logic.Collecting;
			};
		}

		public override void ResetAll()
		{
			base.ResetAll();
			CollectAllBerries = false;
			tasks.Clear();
		}

		/// <summary>
		/// Subscribed by Update; it acts only when the berry count has changed since the last
		/// check, then stores the new count.
		/// </summary>
		private void ChipGenerationHandler (SlotGenerator sg) 
		{
			if (_berries.Count != _berriesCount) 
			{
				if (ResourceManager.GetGeneralSettings().DebugMode) 
					Debug.Log(string.Format(
						"[BerryWSLogic.ChipGenerationHandler] _berries.Count:{0} _berriesCount:{1}", 
						_berries.Count, 
						_berriesCount
					));

	            _berriesCount = _berries.Count;
	            bool need = false;

	            foreach (var task in tasks) 
	            {
	                if (task.bornChance == 0) { continue; }

					int countOnField = GetBerriesCount(task.colorId);

	                if (ResourceManager.GetGeneralSettings().DebugMode) 
	                    Debug.Log(string.Format(
							"[BerryWSLogic.ChipGenerationHandler] berry:{0} countOnField:{1} maxOnField:{2}", 
	                        task.id, 
	                        countOnField, 
	                        task.maxOnField
	                    ));
	                // At the cap, the extra chip is withdrawn from ChipSet so no more of this
	                // berry is generated.
	                if (countOnField >= task.maxOnField)
	                {
	                    ChipSet.RemoveExtraChip(task.id);
	                    continue;
	                }

	                foreach (var collectData in _collecting) 
	                {
	                    if (collectData.id == task.id) 
	                    {
	                        if (ResourceManager.GetGeneralSettings().DebugMode) 
	                            Debug.Log(string.Format(
									"[BerryWSLogic.ChipGenerationHandler] berry:{0} collectedNow:{1} need:{2}",
	                                task.id,
	                                collectData.collectedNow, 
	                                collectData.need
	                            ));

	                        // Example: need 10, collected 7, 2 on field: 7 >= 8 is false, so
	                        // generation is still needed; with 3 on field, 7 >= 7 removes the chip
	                        // because berries already on the field cover the rest.
	                        if (collectData.collectedNow >= (collectData.need - countOnField))
	                            ChipSet.RemoveExtraChip(task.id);
	                        else
	                            need = true;
	                        break;
	                    }
	                }
	            }

	            // The handler unsubscribes only when no task needs more; a later move lets Update
	            // subscribe it again if a target still falls short.
	            if (!need) 
				{
					if (ResourceManager.GetGeneralSettings().DebugMode) 
						Debug.Log("[BerryWSLogic.ChipGenerationHandler] dont need chip generation");

                    SlotGenerator.OnChipGenerated -= ChipGenerationHandler;

                    _waitForGeneration = false;
	            }
			}
		}

		/// <summary>
		/// Takes a random slot from FieldAssistant, hides any chip in it and creates a
		/// BerryWithStar there; returns false when no slot is found.
		/// </summary>
		private bool AddBerryInRandPos(int id) 
		{ 
	        Slot s = FieldAssistant.main.GetRandomSlotToReplaceChip(true, true);
	        if (s == null)
	            return false;

	        if (s.GetChip() != null) 
	            s.GetChip().HideChip();

	        FieldAssistant.main.GetNewBerryWithStar(s.x, s.y, s.transform.position, id, 0, 0, false);
	        return true;
		}

		private void Update () 
		{
			// Runs on the first frame after Initialize and then once per change in move count, not
			// every frame.
			if (_initial || SessionAssistant.MovesCount != _prevMovesCount) 
			{
				_prevMovesCount = SessionAssistant.MovesCount;
				_initial = false;

				if (ResourceManager.GetGeneralSettings().DebugMode)
				{
					Debug.Log(string.Format("[BerryWSLogic.Update] movesCount:{0} _waitForGeneration:{1}", _prevMovesCount, _waitForGeneration));
					Debug.Log(string.Format("[BerryWSLogic.Update] berriesCount:{0} prevBerriesCount:{1}", _berries.Count, _berriesCount));
				}

				foreach (var task in tasks) 
				{
					if (task.bornChance == 0) { continue; }

					int countOnField = GetBerriesCount(task.colorId);

					if (ResourceManager.GetGeneralSettings().DebugMode) 
	                    Debug.Log(string.Format(
							"[BerryWSLogic.Update] berry:{0} countOnField:{1} maxOnField:{2}", 
	                        task.id, 
	                        countOnField, 
	                        task.maxOnField
	                    ));

					if (countOnField >= task.maxOnField) { continue; }

					foreach(var collectData in _collecting) 
					{
						if (collectData.id == task.id) 
						{
							if (ResourceManager.GetGeneralSettings().DebugMode) 
	                            Debug.Log(string.Format(
									"[BerryWSLogic.Update] berry:{0} collectedNow:{1} need:{2}",
	                                task.id, 
	                                collectData.collectedNow,
	                                collectData.need
	                            ));

							// The handler's test, inverted: spawning is still needed while
							// collected plus on-field berries fall short of need.
							if (collectData.collectedNow < (collectData.need - countOnField))
							{
								// Checked so the same berry is not registered with ChipSet twice.
								if (!ChipSet.HasExtraChip (task.id)) 
								{
									if (ResourceManager.GetGeneralSettings().DebugMode) 
		                                Debug.Log(string.Format(
											"[BerryWSLogic.Update] ChipSet.AddChip:{0}", 
											task.id
										));

									ChipSet.AddExtraChip(task.id, task.bornChance);
								}

					            // Only one subscription is made; continue moves to the next
					            // collecting entry, while the chip registration above still
					            // happens for every task that needs more.
					            if (_waitForGeneration)
					                continue;

					            SlotGenerator.OnChipGenerated += ChipGenerationHandler;
					            _waitForGeneration = true;
							}
						}
					}
	            }
	        }
		}

		/// <summary>
		/// Counts berries whose chip has the given colour id and is neither being destroyed nor
		/// collapsing into a power-up, so pieces about to leave the field are not counted.
		/// </summary>
		private int GetBerriesCount(int id) 
		{
			int count = 0;

			for (int i = 0; i < _berries.Count; i++) 
			{
				Chip chip = (_berries[i] as BerryWithStar).GetChip();

				if (chip.id == id && !chip.destroing && !chip.collapseToPowerup) 
					++count;
			}

			return count;
		}

		/// <summary>
		/// Resets the static flag and unsubscribes, so the static event no longer calls into this
		/// destroyed object.
		/// </summary>
		private void OnDestroy() 
		{
            CollectAllBerries = false;
            SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
	    }
	}
}
