/*
 * Sends collected chips into a roller of the same colour instead of the normal collect flow.
 * Initialize wraps SessionAssistant.logic.OnCollectItem so that ChipCollectHandler is asked first.
 * On a match, the handler raises the roller's powerNow at once and starts CollectChipRoutine,
 * which flies a copy of the chip to the roller and calls AddPower when it lands.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Match3Engine;

namespace Match3Engine
{
    public class RollersMiniLogic : LevelMiniLogic
    {
        List<MonoBehaviour> _cachedRollers = new List<MonoBehaviour>();

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            _complete = true;
            // An earlier collect handler is kept and asked when this one does not take the item.
            var earlier = SessionAssistant.logic.OnCollectItem;
            SessionAssistant.logic.OnCollectItem = data => ChipCollectHandler(data) || (earlier != null && earlier(data));
            _cachedRollers = FieldAssistant.main.ForceCachedItemsList(typeof(Roller));
        }

        bool ChipCollectHandler(CollectItemData data)
        {
            for (int i = 0; i < _cachedRollers.Count; i++)
            {
                Roller r = _cachedRollers[i] as Roller;
                // Only the first matching roller that is not charged takes the item. powerNow
                // rises now, while AddPower follows only after the flight.
                if (data.id == r.color && !r.charged)
                {
                    r.powerNow++;
                    StartCoroutine(CollectChipRoutine(r, data));
                    return true;
                }
            }
            return false;
        }

        IEnumerator CollectChipRoutine(Roller roller, CollectItemData data)
        {
            SessionAssistant.main.processing++;

            GameObject flyChip = null;
            // A generator supplied in the collect data takes precedence. Otherwise the chip's
            // sprite is copied onto a pooled effect.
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

            float animDuration = flyChip.GetComponent<FlyAnimation>().FlyTo(roller.luquidRoot.position, 1f, 1f);
            AudioAssistant.Shot("MatchFly", 0.4f);

            WaitForSeconds wait = new WaitForSeconds(animDuration);
            yield return wait;
            // Pooled objects go back to their pool, and all others are destroyed.
            IUnityPoolable poolable = flyChip.GetComponent<IUnityPoolable>();
            if (poolable != null)
            {
                poolable.Despawn();
            }
            else
            {
                Destroy(flyChip);
            }
            roller.AddPower(1);

            yield return new WaitForSeconds(0.2f); // задержка для того, чтобы grand boost засчитался
            SessionAssistant.main.processing--;
        }

        /// <summary>
        /// Copies the chip's sprite and colour onto an effect taken from the roller collect pool.
        /// The effect is spawned at the chip's position with the chip's scale.
        /// </summary>
        GameObject CopyChip(Transform chip)
        {
            SpriteRenderer spChip = chip.GetComponentInChildren<SpriteRenderer>();
            EffectBase effectCopy = PoolManager.Instance.CollectRollerChip_Pool.GetObject();
            SpriteRenderer spr = effectCopy.GetComponent<SpriteRenderer>();
            spr.color = spChip.color;
            spr.sprite = spChip.sprite;
            effectCopy.Spawn(null, chip.transform.position);
            effectCopy.transform.localScale = chip.transform.localScale;

            return effectCopy.gameObject;
        }
    }
}
