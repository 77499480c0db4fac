/*
 * A block that does not destroy itself: it counts down hits, and at level zero it scatters new
 * chips of its id onto random field slots and resets after 0.8 s. TryCrush handles the countdown
 * and hides the box's chip and level art. ChipConvertRoutine picks target slots, flies new chips
 * from the chipSlots positions, then replaces or keeps each slot's chip, while Restore brings the
 * art back at full level. Picked slots are reserved in a shared selection set, and the session's
 * waiting and animate counters stay raised until the routine ends.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class Fruitbox : Block
    {
        /// <summary>
        /// Chip id to spawn; also the index of the sprite shown on each chip slot.
        /// </summary>
        public int id;
        public Sprite[] chipSprites;
        /// <summary>
        /// Flight start points for new chips; the routine reads one per picked slot, so there must
        /// be at least FRUITBOX_CHIP_CHANGE_COUNT of them.
        /// </summary>
        public Transform[] chipSlots;

        public Sprite[] levelSprites;
        public SpriteRenderer levelSr;

        SpriteRenderer[] _chipRenderers;

        public override void Initialize()
        {
            slot.gravity = false; // super magic!
            _birth = SessionAssistant.EventCount;

            _chipRenderers = new SpriteRenderer[chipSlots.Length];
            for (int i = 0; i < chipSlots.Length; i++)
            {
                _chipRenderers[i] = chipSlots[i].GetComponent<SpriteRenderer>();
                _chipRenderers[i].sprite = sprites[id]; // setup sprite
            }
        }

        public override void TryCrush(bool force = false)
        {
            if (_birth == SessionAssistant.EventCount) return;
            _birth = SessionAssistant.EventCount;

            // Hits are ignored while the box waits at zero for Restore.
            if (level <= 0)
                return;

            MonoSingleton<PoolManager>.Instance.LockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Shot("RopeCrush");
            level--;

            if (level <= 0)
            {
                level = 0;

                foreach (var r in _chipRenderers)
                {
                    r.enabled = false;
                }

                levelSr.enabled = false;

                // temp solution
                StartCoroutine(ChipConvertRoutine(chipSlots, slot.x, slot.y, id, Constants.FRUITBOX_CHIP_CHANGE_COUNT));
                // Restore runs after 0.8 s whether or not the routine has finished.
                Invoke("Restore", 0.8f);
            }
            else
            {
                // e.g. level 2 shows levelSprites[1].
                levelSr.sprite = levelSprites[level - 1];
            }
        }

        protected virtual void Restore()
        {
            // Resets to FRUITBOX_MAX_LEVEL, so levelSprites needs that many entries.
            level = Constants.FRUITBOX_MAX_LEVEL;
            levelSr.sprite = levelSprites[level - 1];
            levelSr.enabled = true;

            foreach (var r in _chipRenderers)
            {
                r.enabled = true;
            }
        }

        protected IEnumerator ChipConvertRoutine(Transform[] pos, int centerX, int centerY, int chipId, int pointsCount) // not a best solution
        {
            // Slot set shared by all fruitboxes, so boxes converting at once do not pick the same
            // slot; entries are removed at the end.
            var globalSelectedSlots = SessionAssistant.GetSelectedSlots(typeof(Fruitbox));
            var center = FieldAssistant.main.GetSlot(centerX, centerY);

            if (center == null)
                yield break;

            var usedSlots = new Dictionary<Slot, Chip>();
            var particles = new List<GameObject>();
            // Chip ids that are collection goals plus every fruitbox id; slots whose chip, or
            // whose top slot's chip, has one of these ids are never picked.
            var ids = SessionAssistant.logic.GetNeedCollectList(true);

            var fruitboxes = FieldAssistant.main.GetCachedItems(typeof(Fruitbox));
            foreach (Fruitbox f in fruitboxes) // iterate
            {
                if (!ids.Contains(f.id)) ids.Add(f.id);
            }

            for (int i = 0, loop = 0; i < pointsCount;)
            {
                // loop counts all attempts, successful or not, so at most 10 random picks are
                // tried and fewer than pointsCount slots may be used.
                if (++loop > 10) // protect from another freeze
                {
                    break;
                }

                var slot = FieldAssistant.main.GetRandomSlot(null, delegate (Slot s)
                {
                    return FieldAssistant.main.CanSetChip(s, true, true) &&
                        !globalSelectedSlots.Contains(s) &&
                        s.GetPortal() == null &&
                        (!s.GetChip() || !ids.Contains(s.GetChip().id)) &&
                        (!s.topSlot || !s.topSlot.GetChip() || (!s.topSlot.GetChip().lockReplace && !ids.Contains(s.topSlot.GetChip().id)));
                });

                // GetRandomSlot may return null when no slot passes the filter; the attempt is
                // still spent.
                if (slot != null)
                {
                    globalSelectedSlots.Add(slot);
                    usedSlots.Add(slot, null);
                    ++i;
                }
            }

            // Held for the whole animation and released at the end of the routine; the early exit
            // above happens before these increments.
            SessionAssistant.main.waiting++;
            SessionAssistant.main.animate++;

            #region waiting for animation end

            int counter = 0;
            var keys = new List<Slot>(usedSlots.Keys);

            foreach (var s in keys)
            {
                // New chip created for the slot, starting at the matching chipSlots position.
                usedSlots[s] = FieldAssistant.main.GetNewBerry(s.x, s.y, pos[counter++].position, chipId, 0, 0, true);

                // set render above target chip
                var sr = usedSlots[s].GetComponentInChildren<SpriteRenderer>();
                // Raised by 50 so flying chips draw above the slot's chip; lowered again after
                // landing.
                sr.sortingOrder += 50;
                usedSlots[s].transform.SetParent(null); // in field coords

                var particle = MonoSingleton<PoolManager>.Instance.FlyParticle_Pool.GetObject().Spawn(usedSlots[s].transform, Vector3.zero).gameObject;
                particles.Add(particle);
            }

            var maxDuration = 0f;
            foreach (var s in usedSlots)
            {
                // A N I M A T I N G   C O L L E C T E D   C H I P S
                var duration = AnimationAssistant.main.CollectElemFlyTo(s.Value.transform, s.Key.transform.position,
                Utils.Rotate2DVec(Vector3.up * 0.5f, UnityEngine.Random.Range(0, 360)), 0.00001f, 0.5f, 0.9f, 0.7f, false, 8f);

                if (duration > maxDuration)
                    maxDuration = duration;
            }

            // Starts fading the target chips 0.2 s before the longest flight ends.
            yield return new WaitForSeconds(maxDuration - 0.2f);

            foreach (var s in usedSlots)
            {
                if (s.Key.GetChip())
                {
                    s.Key.GetChip().GetComponentInChildren<SpriteRenderer>().DOColor(Constants.TRANSPARENT_COLOR, 0.2f);
                }
            }

            yield return new WaitForSeconds(0.15f);


            foreach (var p in particles)
            {
                Destroy(p.gameObject);
            }

            foreach (var s in usedSlots)
            {
                // set back render layer
                var sr = s.Value.GetComponentInChildren<SpriteRenderer>();
                sr.sortingOrder -= 50;

                if (s.Key.GetChip())
                {
                    // A target chip that cannot be replaced or has a goal id is kept: its fade is
                    // stopped, its color reset and the new chip hidden.
                    if (s.Key.GetChip().lockReplace || ids.Contains(s.Key.GetChip().id))
                    {
                        var destSr = s.Key.GetChip().GetComponentInChildren<SpriteRenderer>();

                        destSr.DOKill(false); // restore anim
                        destSr.color = Color.white;

                        s.Value.HideChip();
                        continue; // don't replace locked
                    }

                    s.Key.GetChip().HideChip(); // prev chip is destroyed
                }

                // Otherwise the new chip takes the slot, including slots that were empty.
                s.Key.SetChip(s.Value);
            }

            yield return new WaitForSeconds(0.1f);

            #endregion

            foreach (var s in usedSlots)
            {
                globalSelectedSlots.Remove(s.Key);
            }

            SessionAssistant.main.waiting--;
            SessionAssistant.main.animate--;
        }
    }

}
