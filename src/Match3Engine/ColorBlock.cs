/*
 * A block tied to one chip color: explosions, or matches of that color next to it, damage it.
 * Initialize repeats Block's slot and chip locking but takes sprites from a SpriteCollection group
 * chosen by color, loading the collection from the asset bundle when none is assigned. At level
 * zero it restores the slot and chip, reports collect item 17 and destroys itself once the Destroy
 * clip has had time to play.
 */
using UnityEngine;


namespace Match3Engine
{
    public class ColorBlock : Block // class for colored block
    {
        public SpriteCollection spriteCollection;
        [SerializeField] private string _spriteCollectionName;

        public override void Initialize()
        {
            if (spriteCollection == null)
            {
                spriteCollection = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<SpriteCollection>("uibundle", _spriteCollectionName, true);
            }

            _birth = SessionAssistant.EventCount;

            _sr = GetComponent<SpriteRenderer>();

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

            // Color -1 or a missing group leaves the current sprite; otherwise group sprites are
            // indexed by level - 1.
            if (color >= 0 && spriteCollection.GetSpriteGroup(color) != null)
            {
                _sr.sprite = spriteCollection.GetSpriteGroup(color).sprites[level - 1];
            }
        }


        public override bool ProcessMatchIn()
        {
            return true; // destroyed
        }


        public override bool ProcessExplodeIn()
        {
            TryCrush();
            return true;
        }


        public override bool ProcessMatchNear(int nearId)
        {
            // A neighbouring match of another color does no damage and returns false; e.g. color 2
            // ignores nearId 0.
            if (nearId != color)
            {
                return false;
            }

            TryCrush();
            return true;
        }


        public override void TryCrush(bool force = false)
        {
            // One hit per session event; the force flag is ignored here.
            if (_birth == SessionAssistant.EventCount) return;
            _birth = SessionAssistant.EventCount;

            var animation = GetComponent<Animation>();
            var cont = MonoSingleton<PoolManager>.Instance.ColorBoxCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            // The pooled crush effect is tinted with this block's color.
            cont.GetComponent<IPainter>().SetColor(color);

            AudioAssistant.Shot("GrassCrush");
            level--;

            FieldAssistant.main.field.blocks[slot.x, slot.y] = level;

            if (level > 0)
            {
                animation.Play("Damage");
                if (color >= 0 && spriteCollection.GetSpriteGroup(color) != null)
                {
                    _sr.sprite = spriteCollection.GetSpriteGroup(color).sprites[level - 1];
                }
            }

            if (level == 0)
            {
                animation.Play("Destroy");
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

                // Unlike Block, item 17 is reported whatever the color.
                var itemData = new CollectItemData {id = 17, bornPos = transform.position, item = transform, simple = true};
                SessionAssistant.logic.Collect(itemData);

                var clip = animation.GetClip("Destroy");
                var length = clip.length;

                // Destruction is delayed by the Destroy clip's length so the animation can finish.
                Destroy(gameObject, length);
            }
        }

    }

}
