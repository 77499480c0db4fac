/*
 * Sends collected chips that match a bottle's colour into that bottle. Initialize wraps the
 * level's OnCollectItem so this handler is asked first, then caches the field's bottles.
 * CollectLevelLogic.Collect calls that chain only for items no goal took. A claimed chip reserves
 * one unit in its bottle at once, flies there, is returned to its pool or destroyed, and then
 * fills one unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class ColorBottleMiniLogic : LevelMiniLogic
    {
        private List<MonoBehaviour> _cachedBottles = new List<MonoBehaviour>();

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            // This mini logic never holds the level back from completion.
            _complete = true;
            // An earlier collect handler is kept and asked when this one does not take the item.
            var earlier = SessionAssistant.logic.OnCollectItem;
            SessionAssistant.logic.OnCollectItem = data => ChipCollectHandler(data) || (earlier != null && earlier(data));
            _cachedBottles = FieldAssistant.main.ForceCachedItemsList(typeof(ColorBottle));
        }

        /// <summary>
        /// The first bottle of the chip's colour without a full reserve takes it. Reserving before
        /// the flight counts chips still flying, so FullReserve turns true before they land.
        /// </summary>
        private bool ChipCollectHandler(CollectItemData data)
        {
            foreach (MonoBehaviour mono in _cachedBottles)
            {
                ColorBottle b = mono as ColorBottle;
                if (b.ItSameColor(data.id) && !b.FullReserve)
                {
                    b.ReserveCapacity(1f);
                    StartCoroutine(CollectChipRoutine(b, data));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// processing stays raised from the claim until 0.2 s after the fill.
        /// </summary>
        IEnumerator CollectChipRoutine(ColorBottle bottle, CollectItemData data)
        {
            SessionAssistant.main.processing++;

            GameObject flyChip = null;
            if (data.objGenerator != null)
            {
                flyChip = data.objGenerator();
            }
            else
            {
                flyChip = CopyChip(data.item);
            }

            flyChip.transform.position = data.bornPos;
            flyChip.transform.position = data.bornPos;
            float animDuration = flyChip.GetComponent<FlyAnimation>().FlyTo(bottle.transform.position, 1.0f, 1f);
            AudioAssistant.Shot("MatchFly", 0.4f);

            yield return new WaitForSeconds(animDuration);

            var poolable = flyChip.GetComponent<IUnityPoolable>();
            if (poolable != null)
            {
                poolable.Despawn();
            }
            else
            {
                GameObject.Destroy(flyChip);
            }

            bottle.FillIn(1f);
            yield return new WaitForSeconds(0.2f);

            SessionAssistant.main.processing--;
        }

        /// <summary>
        /// Unlike the goal version, copies only the first sprite, onto a pooled roller-chip effect.
        /// </summary>
        GameObject CopyChip(Transform chip)
        {
            var spr = chip.GetComponentInChildren<SpriteRenderer>();
            EffectBase newObj = (EffectBase)MonoSingleton<PoolManager>.Instance.CollectRollerChip_Pool.GetObject();
            var spr3 = newObj.GetComponent<SpriteRenderer>();
            spr3.color = spr.color;
            spr3.sprite = spr.sprite;
            newObj.Spawn(null, chip.transform.position);
            newObj.transform.localScale = chip.transform.localScale;
            return newObj.gameObject;
        }
    }
}
