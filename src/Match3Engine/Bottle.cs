/*
 * A block that sends a flying collect item (id 13) on every accepted hit and is destroyed when its
 * level reaches zero. Unlike Block, Initialize leaves chip locks and the sprite alone and only
 * disables slot gravity.
 */
using UnityEngine;


namespace Match3Engine
{
    public class Bottle : Block
    {
        public new string collectPrefabName; // collect resources

        public override void Initialize()
        {
            slot.gravity = false; // super magic!
            _birth = SessionAssistant.EventCount;
        }


        public override void TryCrush(bool force = false)
        {
            // No force bypass: at most one hit per session event, and none in the event of
            // Initialize.
            if (_birth == SessionAssistant.EventCount) return;
            _birth = SessionAssistant.EventCount;

            AudioAssistant.Shot("BlockCrush");
            _animation.Play("Damage");

            SessionAssistant.logic.Collect(new CollectItemData()
            {
                id = 13,
                bornPos = transform.position,
                punchDir = new Vector3(3, 4, 0),
                objGenerator = () => MonoSingleton<PoolManager>.Instance.FlyLadybug_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject
            });

            level--;
            FieldAssistant.main.field.blocks[slot.x, slot.y] = level; // save new level

            if (level == 0)
            {
                // Gravity is set to true rather than to a saved earlier value.
                slot.gravity = true; // come on
                SlotGravity.Reshading();

                Destroy(gameObject);
            }
        }
    }

}
