/*
 * A field block that covers a slot and its chip and loses one level per hit until it is removed.
 * Initialize saves the slot's gravity and the chip's locks, then disables them and hides the chip.
 * The engine's Process* calls route hits into TryCrush, which lowers level, writes it to the
 * field's blocks map and swaps the sprite. At zero the saved state is put back and the block
 * leaves its slot and the scene.
 */
using UnityEngine;

namespace Match3Engine
{
    // BaseBlock
    public class Block : Immovable
    {
        public bool persistant;
        /// <summary>
        /// Current hit count; sprites is indexed with level - 1, so level must stay between 1 and
        /// sprites.Length while the block is alive.
        /// </summary>
        public int level = 1;

        public int color = -1; // for unic block only

        new public Sprite[] sprites;

        protected Animation _animation;
        protected SpriteRenderer _sr;
        /// <summary>
        /// Session event count of the last hit (or of Initialize); TryCrush compares it to ignore
        /// repeat hits within one event.
        /// </summary>
        protected int _birth;

        protected bool _defChipLockSwap;
        protected bool _defChipLockMatch;
        protected bool _defChipLockGravity;
        protected bool _defChipLockReplace;

        protected bool _defSlotGravity;


        private void Awake()
        {
            _animation = GetComponent<Animation>();
            _sr = GetComponent<SpriteRenderer>();

            FieldAssistant.main.CacheItem(this);
        }

        private void OnDestroy()
        {
            FieldAssistant.main.RemoveCachedItem(this);
        }

        public override void Initialize()
        {
            _birth = SessionAssistant.EventCount;

            _defSlotGravity = slot.gravity;
            slot.gravity = false; // super magic

            var chip = slot.GetChip();
            if (chip)
            {
                _defChipLockMatch = chip.lockMatch;
                _defChipLockSwap = chip.lockSwap;
                _defChipLockGravity = chip.lockGravity;
                _defChipLockReplace = chip.lockReplace;

                chip.lockSwap = true;
                chip.lockMatch = true;
                chip.lockGravity = true;
                chip.lockReplace = true;

                chip.artRoot.SetActive(false);
            }

            // Assumes level >= 1; e.g. level 3 shows sprites[2].
            _sr.sprite = sprites[level - 1];
        }


        // Engine interaction

        public virtual bool ProcessMatchIn()
        {
            return true;
        }

        public virtual bool ProcessExplodeIn()
        {
            TryCrush();

            return true;
        }

        public virtual bool ProcessMatchNear(int nearId)
        {
            TryCrush();

            return true;
        }

        /// <summary>
        /// Forces removal in one call: level is set to 1 so the forced TryCrush takes it to 0, even
        /// if the block was already hit in this event.
        /// </summary>
        public virtual bool ProcessClear()
        {
            level = 1;
            TryCrush(true);

            return true;
        }


        // T H E   L O G I C

        public virtual void TryCrush(bool force = false)
        {
            // Allows only one level loss per session event: if an explosion and a nearby match
            // both hit in the same event, the second call returns early. force skips this check.
            if (_birth == SessionAssistant.EventCount && !force) return;
            _birth = SessionAssistant.EventCount;

            MonoSingleton<PoolManager>.Instance.BlockCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Shot("BlockCrush");

            level--;
            FieldAssistant.main.field.blocks[slot.x, slot.y] = level;
            if (level == 0)
            {
                slot.gravity = _defSlotGravity; // retrieve gravity!!
                SlotGravity.Reshading();

                if (slot.GetChip())
                {
                    slot.GetChip().lockSwap = _defChipLockSwap;
                    slot.GetChip().lockMatch = _defChipLockMatch;
                    slot.GetChip().lockGravity = _defChipLockGravity;
                    slot.GetChip().lockReplace = _defChipLockReplace;

                    slot.GetChip().artRoot.SetActive(true);
                }

                if (color != -1)
                {
                    var itemData = new CollectItemData {id = 17, bornPos = transform.position, item = transform, simple = true};
                    SessionAssistant.logic.Collect(itemData);
                }

                slot.SetBlock(null);
                Destroy(gameObject);
            }
            else
            {
                _animation.Play("Destroy");
                _sr.sprite = sprites[level - 1];
            }
        }
    }
}
