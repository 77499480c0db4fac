/*
 * Tracks a level's collection goals and finishes the level when all of them are met. Initialize
 * builds the goal list from field data, coins on the field, photo and lizard mini logics and tasks
 * queued through AddCollectTask, and adds a HUD slot for each in that order. Collect claims an
 * item for the first matching unfinished goal at once through collectedNow, and a coroutine raises
 * collected when the flying copy reaches its HUD slot. Input locks as soon as collectedNow meets
 * every need, and FinishLevelRoutine starts once collected does. Items no goal takes go to
 * OnCollectItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class CollectLevelLogic : LevelLogic
    {
        /// <summary>
        /// Raised at the end of Initialize, once the goals are built.
        /// </summary>
        public System.Action OnInitialized;

        private bool _wait;

        protected CollectingProgressData[] _collecting;

        /// <summary>
        /// Goals queued by AddCollectTask; Initialize appends them after all built-in goals.
        /// </summary>
        protected List<CollectingProgressData> _extraCollectList;

        public CollectingProgressData[] Collecting
        {
            get
            {
                return _collecting;
            }
        }

        public override bool IsPlaying
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Counts only items that have arrived in their slots, so it turns true after the last
        /// flight ends; mini logics must also be complete.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                for (int i = 0; i < _collecting.Length; i++)
                {
                    if (_collecting[i].collected < _collecting[i].need)
                    {
                        return false;
                    }
                }
                return IsAllMiniLogicsComplete();
            }
        }

        /// <summary>
        /// Same test on collectedNow, which is raised when an item is claimed, so it can be true
        /// while chips are still flying.
        /// </summary>
        bool IsCompleteNow
        {
            get
            {
                for (int i = 0; i < _collecting.Length; i++)
                {
                    if (_collecting[i].collectedNow < _collecting[i].need)
                    {
                        return false;
                    }
                }
                return IsAllMiniLogicsComplete();
            }
        }

        /// <summary>
        /// Lists ids of goals not yet fully claimed. With lowProbability, only ids whose ChipSet
        /// weight is under 100 stay; ids not in ChipSet give -1 and so are kept, e.g. the coin goal
        /// id 12.
        /// </summary>
        public List<int> GetNeedCollectList(bool lowProbability = false)
        {
            var l = new List<int>();
            if(lowProbability)
            {
                foreach (var data in _collecting)
                {
                    if (data.collectedNow < data.need && ChipSet.GetChipProbability(data.id) < 100)
                    {
                        l.Add(data.id);
                    }
                }
            }
            else
            {
                foreach (var data in _collecting)
                {
                    if (data.collectedNow < data.need)
                    {
                        l.Add(data.id);
                    }
                }
            }
            return l;
        }

        public override void Initialize(int levelNum, Match3Level.FieldData fd)
        {
            // Set to an empty array before base.Initialize so anything reading the goals during it
            // sees none.
            _collecting = new CollectingProgressData[0];
            base.Initialize(levelNum, fd);

            // Goal order here is the HUD slot order: jam, goal3, goal2, goal1, the star goals,
            // coins, mini logic goals, then queued tasks.
            List<CollectingProgressData> collectingData = new List<CollectingProgressData>();
            if (fd.jam != null)
            {
                collectingData.Add(new CollectingProgressData() { id = 8, need = fd.jam.total, collected = 0, collectedNow = 0 });
            }
            if (fd.goal3 != null)
            {
                collectingData.Add(new CollectingProgressData() { id = fd.goal3.colorId, need = fd.goal3.count, collected = 0, collectedNow = 0 });
            }
            if (fd.goal2 != null)
            {
                collectingData.Add(new CollectingProgressData() { id = fd.goal2.colorId, need = fd.goal2.count, collected = 0, collectedNow = 0 });
            }
            if (fd.goal1 != null)
            {
                collectingData.Add(new CollectingProgressData() { id = fd.goal1.colorId, need = fd.goal1.count, collected = 0, collectedNow = 0 });
            }
            if (fd.starGoal2 != null)
            {
                collectingData.Add(new CollectingProgressData() { id = fd.starGoal2.colorId, need = fd.starGoal2.count, collected = 0, collectedNow = 0 });
            }
            if (fd.starGoal1 != null)
            {
                collectingData.Add(new CollectingProgressData() { id = fd.starGoal1.colorId, need = fd.starGoal1.count, collected = 0, collectedNow = 0 });
            }
            //найдем монетки на поле
            int coinNum = 0;
            // Every cell whose mud string contains "coins" adds one to the need of the coin goal.
            foreach (var lineData in fd.lines)
            {
                foreach (var cellData in lineData.cells)
                {
                    if (!string.IsNullOrEmpty(cellData.mud) && cellData.mud.Contains("coins"))
                    {
                        coinNum++;
                    }
                }
            }
            if (coinNum > 0)
            {
                collectingData.Add(new CollectingProgressData() { id = 12, need = coinNum, collected = 0, collectedNow = 0 });
            }
            //сбор наклейки
            if (_miniLogics.Count > 0)
            {
                // Each photo mini logic adds a goal id 11 and each lizard mini logic a goal id 15,
                // each with its own NeedCollectCount.
                foreach (LevelMiniLogic miniLogic in _miniLogics)
                {
                    if (miniLogic is PhotoMiniLogic)
                    {
                        collectingData.Add(new CollectingProgressData() { id = 11, 
                            need = (miniLogic as PhotoMiniLogic).NeedCollectCount, collected = 0, collectedNow = 0 });
                    }
                    else if(miniLogic is LizardMiniLogic)
                    {
                        collectingData.Add(new CollectingProgressData()
                        {
                            id = 15,
                            need = (miniLogic as LizardMiniLogic).NeedCollectCount,
                            collected = 0, collectedNow = 0
                        });
                    }
                }
            }
            // Only tasks queued before this point are included; a task added later is not in
            // _collecting.
            if(_extraCollectList != null && _extraCollectList.Count > 0)
            {
                collectingData.AddRange(_extraCollectList);
            }
            // Chip goals with ids up to 5 that are not registered in ChipSet are recorded in
            // _lockReplaceIds.
            _lockReplaceIds = new List<int>();
            foreach (var data in collectingData)
            {
                if(data.id <= 5 && !ChipSet.HasChip(data.id))
                {
                    _lockReplaceIds.Add(data.id);
                }
            }
            for (int i = 0; i < collectingData.Count; i++)
            {
                HUDController.AddSlotToCollectPanel(collectingData[i].id, collectingData[i].need);
            }
            // _collecting is replaced only after all HUD slots are added.
            _collecting = collectingData.ToArray();
            if(OnInitialized != null)
            {
                OnInitialized();
            }
        }

        /// <summary>
        /// Queues a goal; it takes effect at the next Initialize.
        /// </summary>
        public void AddCollectTask(CollectingProgressData data)
        {
            if(_extraCollectList == null)
            {
                _extraCollectList = new List<CollectingProgressData>();
            }
            _extraCollectList.Add(data);
        }

        /// <summary>
        /// Only the first goal with this id and collectedNow below need takes the item, so goals
        /// sharing an id fill one after another. Manual items count as arrived at once, with no
        /// flight and no finish check; simple ones arrive after 0.1 s without a flight; others fly
        /// to the HUD. Returns true if a goal took the item, otherwise the OnCollectItem chain's
        /// answer, or false.
        /// </summary>
        public override bool Collect(CollectItemData data)
        {
            foreach (var col in _collecting)
            {
                if (col.id == data.id && col.collectedNow < col.need)
                {
                    col.collectedNow++;
                    if (data.manual)
                    {
                        col.collected++;
                    }
                    else if (data.simple)
                    {
                        StartCoroutine(CollectChipSimpleRoutine(null,data.id,1,0.1f));
                    }
                    else
                    {
                        StartCoroutine(CollectChipRoutine(data));
                    }
                    // Locks input as soon as everything is claimed, so no move is made while the
                    // last items fly.
                    if(IsCompleteNow)
                    {
                        ControlAssistant.LockInput();
                    }
                    return true;
                }
            }
            if(OnCollectItem != null)
            {
                return OnCollectItem(data);
            }
            return false;
        }

        /// <summary>
        /// Keeps processing raised until 0.2 s after the flight, then starts the finish if every
        /// goal has arrived. The slot value is added 0.1 s after the flight, before that check: a
        /// 0.8 s flight adds at 0.9 s and checks at 1.0 s.
        /// </summary>
        IEnumerator CollectChipRoutine(CollectItemData data)
        {
            SessionAssistant.main.processing++;

            var slotPos = HUDController.GetCollectPanelSlotPos(data.id);

            float maxDuration = 0f;

            // With no HUD slot for the id, no chip flies and the item is counted after 0.1 s.
            if (slotPos != null)
            {
                GameObject flyChip = null;
                // A generator from the item data is preferred; otherwise a pooled copy of the
                // chip's sprites is flown.
                if(data.objGenerator != null)
                {
                    flyChip = data.objGenerator();
                }
                else
                {
                    flyChip = CopyChip(data.item);
                }

                flyChip.transform.position = data.bornPos;
                var animDuration = flyChip.GetComponent<FlyAnimation>().FlyTo(slotPos.Value, 1.0f, 1f);
                AudioAssistant.Shot("MatchFly", 0.4f);

                if (animDuration > maxDuration)
                {
                    maxDuration = animDuration;
                }
                StartCoroutine(AddCollectSlotValue(flyChip, data.id, 1, animDuration + 0.1f));
            }
            else
            {
                StartCoroutine(AddCollectSlotValue(null, data.id, 1, 0.1f));
            }

            WaitForSeconds wait = new WaitForSeconds(maxDuration + 0.2f);
            yield return wait;
            SessionAssistant.main.processing--;
            // IsFinished keeps a second concurrent routine from starting the finish again.
            if(IsComplete && !IsFinished)
            {
                StartCoroutine(FinishLevelRoutine());
            }
        }

        /// <summary>
        /// Copies the chip's first SpriteRenderer, and the sprite, colour and placement of that
        /// renderer's first child if it has one, onto a pooled collect effect. The overlay is
        /// hidden when there is no child. The copy spawns at the chip's position and scale.
        /// </summary>
        GameObject CopyChip(Transform chip)
        {
            var spr = chip.GetComponentInChildren<SpriteRenderer>();
            SpriteRenderer spr2 = null;
            if(spr.transform.childCount > 0)
            {
                spr2 = spr.transform.GetChild(0).GetComponent<SpriteRenderer>();
            }
            EffectBase newObj = (EffectBase)MonoSingleton<PoolManager>.Instance.CollectChip_Pool.GetObject();
            var spr3 = newObj.GetComponent<SpriteRenderer>();
            var spr4 = spr3.transform.GetChild(0).GetComponent<SpriteRenderer>();
            spr4.enabled = spr2 != null;
            if (spr2)
            {
                spr4.color = spr2.color;
                spr4.sprite = spr2.sprite;
                spr4.transform.localPosition = spr2.transform.localPosition;
                spr4.transform.localScale = spr2.transform.localScale;
            }
            spr3.color = spr.color;
            spr3.sprite = spr.sprite;
            newObj.Spawn(null, chip.transform.position);
            newObj.transform.localScale = chip.transform.localScale;
            return newObj.gameObject;
        }

        IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
        {
            WaitForSeconds wait = new WaitForSeconds(delay);
            yield return wait;
            // The first unfinished goal with this id gets the count added; the flying object goes
            // back to its pool when it has one, otherwise it is destroyed.
            foreach(var col in _collecting)
            {
                if(col.id == slotId && col.collected < col.need)
                {
                    col.collected += count;
                    HUDController.SetCollectPanelSlotData(slotId, col.collected, col.need);
                    if (go != null)
                    {
                        var poolable = go.GetComponent<IUnityPoolable>();
                        if (poolable != null)
                        {
                            poolable.Despawn();
                        }
                        else
                        {
                            GameObject.Destroy(go);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Version without a flight: waits for the delay, credits the first unfinished goal with
        /// the id, then drops processing and checks for the finish as CollectChipRoutine does. An
        /// object passed in is destroyed, not returned to a pool.
        /// </summary>
        IEnumerator CollectChipSimpleRoutine(GameObject go, int slotId, int count, float delay)
        {
            SessionAssistant.main.processing++;
            WaitForSeconds wait = new WaitForSeconds(delay);
            yield return wait;
            foreach (var col in _collecting)
            {
                if (col.id == slotId && col.collected < col.need)
                {
                    col.collected += count;
                    HUDController.SetCollectPanelSlotData(slotId, col.collected, col.need);
                    if (go != null)
                    {
                        GameObject.Destroy(go);
                    }
                    break;
                }
            }
            SessionAssistant.main.processing--;
            if (IsComplete && !IsFinished)
            {
                StartCoroutine(FinishLevelRoutine());
            }
        }

        /// <summary>
        /// Pushes every goal's collected and need to the HUD, e.g. after a mini logic raises a
        /// need.
        /// </summary>
        public void UpdateCollectingDataInHUD()
        {
            foreach (var col in _collecting)
            {
                HUDController.SetCollectPanelSlotData(col.id, col.collected, col.need);
            }
        }

        /// <summary>
        /// Running out of moves or time gets no extra handling here: the session pauses, and after
        /// 0.5 s the finish handler reports the fail.
        /// </summary>
        protected override IEnumerator NoMovesRoutine()
        {
            SessionAssistant.main.PauseSession();
            yield return new WaitForSeconds(0.5f);
            _finishHandler.OnLevelWasFailed();
        }

        protected override IEnumerator NoTimeRoutine()
        {
            SessionAssistant.main.PauseSession();
            yield return new WaitForSeconds(0.5f);
            _finishHandler.OnLevelWasFailed();
        }

        /// <summary>
        /// collectedNow counts items claimed, including those still flying; collected counts items
        /// that reached the slot.
        /// </summary>
        [System.Serializable]
        public class CollectingProgressData
        {
            public int id;
            public int collectedNow;
            public int collected;
            public int need;
        }
    }
}
