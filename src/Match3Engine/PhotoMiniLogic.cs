/*
 * Collects photos once none of their slots holds jelly, and ends the level when all are collected.
 * Initialize takes the number of Photo items as the target. While both this rule and the session
 * are playing, Update rescans photos only when the Jelly count changes, crushes each cleared photo
 * and passes it to CollectPhoto. CollectPhoto removes the photo from the cache and either flies it
 * to the HUD slot or counts it at once. When the count reaches the target, FinishRoutine stops the
 * rule, waits for IsComplete, and asks the session logic to check completion.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Match3Engine;

namespace Match3Engine
{
    public class PhotoMiniLogic : LevelMiniLogic
    {
        protected int _prevMovesCount = -1;
        int _prevJelliesCount = 0;
        int _collectedCount = 0;
        int _needCount = 0;

        public override bool IsComplete
        {
            get
            {
                // Follows the field cache rather than _collectedCount, so this becomes true as
                // soon as CollectPhoto removes the last photo.
                return !FieldAssistant.main.HasCachedItems(typeof(Photo));
            }
        }
        public int CollectedCount
        {
            get
            {
                return _collectedCount;
            }
        }
        public int NeedCollectCount
        {
            get
            {
                return _needCount;
            }
        }

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            // With no photos both counts stay 0, so the first Update already sees 0 >= 0 and
            // finishes.
            if (!FieldAssistant.main.HasCachedItems(typeof(Photo)))
                return;
            _needCount = FieldAssistant.main.GetCachedItems(typeof(Photo)).Count;
            _collectedCount = 0;
            _prevJelliesCount = 0;
        }

        public override void ResetAll()
        {
            base.ResetAll();
            _prevMovesCount = -1;
            _prevJelliesCount = 0;
            _collectedCount = 0;
            _needCount = 0;
        }

        protected void Update()
        {
            if (IsPlaying && SessionAssistant.IsPlaying)
            {
                _prevMovesCount = SessionAssistant.MovesCount;

                if (_collectedCount >= _needCount)
                {
                    // FinishRoutine clears _playing at once, so this branch starts it only one
                    // time.
                    StartCoroutine(FinishRoutine());
                    return;
                }

                int jcount = FieldAssistant.main.GetCachedItemsCount(typeof(Jelly));
                // The last seen count starts at 0, and a scan runs only when the Jelly count
                // changes, for example from 12 to 11 after a match.
                if (jcount != _prevJelliesCount)
                {
                    _prevJelliesCount = jcount;
                    // Iterates over a copy because CollectPhoto removes photos from the cached
                    // list.
                    MonoBehaviour[] photoList = FieldAssistant.main.GetCachedItems(typeof(Photo)).ToArray();
                    foreach (Photo p in photoList)
                    {
                        bool has_slot_with_jelly = false;
                        foreach (Slot s in p.Slots)
                        {
                            if (s && s.GetJelly())
                            {
                                has_slot_with_jelly = true;
                                break;
                            }
                        }
                        if (has_slot_with_jelly)
                            continue;

                        p.Crush(false);
                        CollectPhoto(p);
                    }
                }
            }
        }

        void CollectPhoto(Photo photo)
        {
            if (photo == null)
                return;

            Vector3? target = HUDController.GetCollectPanelSlotPos(11);
            FieldAssistant.main.RemoveCachedItem(photo);
            // The collect is reported before the fly animation, while the local count waits until
            // the photo lands.
            SessionAssistant.logic.Collect(new CollectItemData { id = 11, manual = true });
            // Without a HUD slot for id 11, the photo is counted and destroyed at once.
            if (target != null)
            {
                MeshRenderer mesh = photo.GetComponentInChildren<MeshRenderer>();
                mesh.sortingOrder += 100;
                FlyAnimation fanim = photo.GetComponent<FlyAnimation>();
                float animTime = fanim.FlyTo(target.Value, photo.transform.localScale.x + 0.2f, 1f);
                AudioAssistant.Shot("MatchFly", 0.4f);
                StartCoroutine(AddCollectSlotValue(photo.gameObject, 11, 1, animTime + 0.1f));
            }
            else
            {
                _collectedCount += 1;
                Destroy(photo.gameObject);
            }
        }

        IEnumerator AddCollectSlotValue(GameObject go, int slotId, int count, float delay)
        {
            // processing stays raised until the flown photo is counted and destroyed.
            SessionAssistant.main.processing++;
            WaitForSeconds wait = new WaitForSeconds(delay);
            yield return wait;
            _collectedCount += count;
            HUDController.SetCollectPanelSlotData(slotId, _collectedCount, _needCount);
            Destroy(go);
            SessionAssistant.main.processing--;
        }

        IEnumerator FinishRoutine()
        {
            _playing = false;
            while (!IsComplete)
            {
                yield return 0;
            }
            SessionAssistant.logic.CheckComplete();
        }
    }
}
