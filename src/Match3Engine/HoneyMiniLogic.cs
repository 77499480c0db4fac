/*
 * Spreads honey over the field after moves that clear none. MainRoutine polls each frame. When the
 * move count drops, it waits until the session can wait and then 0.3 s more; if the honey count
 * has not fallen below its value at that move, it puts new honey on a random eligible side
 * neighbour of existing honey. With yogurt data and a CollectLevelLogic, a goal id 16 needing the
 * starting honey count is added, and each spread raises its need by one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class HoneyMiniLogic : LevelMiniLogic
    {
        private int _prevMovesCount;
        private int _prevHoneyCount;

        private List<MonoBehaviour> _cachedHoneyList;
        private List<Slot> _avalableHoneyMoveSlots = new List<Slot>();

        private bool _plague;

        /// <summary>
        /// The same object is passed to AddCollectTask, so raising need here changes that goal in
        /// place.
        /// </summary>
        private CollectLevelLogic.CollectingProgressData _collectedData;

        public int HoneyCount
        {
            get
            {
                return _cachedHoneyList != null ? _cachedHoneyList.Count : 0;
            }
        }

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            // This mini logic never holds back completion; only the honey goal, if any, does.
            _complete = true;
            _prevMovesCount = SessionAssistant.MovesCount;
            if (FieldAssistant.main.HasCachedItems(typeof(Honey)))
            {
                _cachedHoneyList = FieldAssistant.main.GetCachedItems(typeof(Honey));

                _prevHoneyCount = _cachedHoneyList.Count;

                _plague = fd.yogurt != null;
                if (_plague && SessionAssistant.logic is CollectLevelLogic)
                {
                    _collectedData = new CollectLevelLogic.CollectingProgressData()
                    {
                        id = 16,
                        collected = 0,
                        collectedNow = 0,
                        need = _cachedHoneyList.Count
                    };
                    SessionAssistant.logic.AddCollectTask(_collectedData);
                }

                StartCoroutine(MainRoutine());
            }
        }

        public override void ResetAll()
        {
            base.ResetAll();
            _prevMovesCount = 0;
            _prevHoneyCount = 0;
        }

        protected override IEnumerator MainRoutine()
        {
            if(_cachedHoneyList == null)
            {
                yield break;
            }
            while (true)
            {
                // No spreading happens while no moves remain.
                if (SessionAssistant.MovesCount <= 0)
                {
                    yield return 0;
                    continue;
                }
                // A rise in moves, e.g. from extra moves, only resyncs the count and spreads
                // nothing.
                if (SessionAssistant.MovesCount > _prevMovesCount)
                {
                    _prevMovesCount = SessionAssistant.MovesCount;
                }
                if (SessionAssistant.MovesCount < _prevMovesCount)
                {
                    _prevMovesCount = SessionAssistant.MovesCount;
                    // Honey count at the move; clearing honey during the cascade makes the later
                    // count smaller. Example: 5 honey before a move and 4 after it settles means
                    // no spread; still 5 means one spreads.
                    _prevHoneyCount = _cachedHoneyList.Count;
                    WaitWhile wait = new WaitWhile(() => !SessionAssistant.main.CanIWait());
                    yield return wait;
                    yield return new WaitForSeconds(0.3f);
                    if (_cachedHoneyList.Count >= _prevHoneyCount)
                    {
                        _avalableHoneyMoveSlots.Clear();
                        foreach (Honey h in _cachedHoneyList)
                        {
                            foreach (Side side in Utils.straightSides)
                            {
                                // A side qualifies when it has a chip and no transporter or honey.
                                if (h.slot[side] != null && h.slot[side].GetTransporter() == null 
                                    && h.slot[side].GetHoney() == null                                  //пустой слот
                                    && h.slot[side].GetChip() != null)                                 //с чипом
                                {
                                    // Chips whose shell is a blocker are skipped.
                                    if (h.slot[side].GetChip().shell && h.slot[side].GetChip().shell.blocker)
                                    {
                                        continue;
                                    }
                                    //не перерезанный чип, не лизард
                                    if (h.slot[side].waitChip || h.slot[side].GetChip().chipType == "Lizard")
                                    {
                                        continue;
                                    }
                                    // A slot next to several honeys is added once per honey, so it
                                    // is more likely to be picked.
                                    _avalableHoneyMoveSlots.Add(h.slot[side]);
                                }
                            }
                        }
                        if (_avalableHoneyMoveSlots.Count > 0)
                        {
                            var destSlot = _avalableHoneyMoveSlots[Random.Range(0, _avalableHoneyMoveSlots.Count)];
                            FieldAssistant.main.GetNewHoney(destSlot.x, destSlot.y, destSlot.transform.position, true);
                            // Each new honey adds one to the goal's need and refreshes the HUD.
                            if(_plague && _collectedData != null)
                            {
                                _collectedData.need++;
                                SessionAssistant.logic.UpdateCollectingDataInHUD();
                            }
                        }
                    }
                }
                yield return 0;
            }
        }
    }
}
