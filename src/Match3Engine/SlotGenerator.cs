using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Sits on a top ("birth") slot and drops a new chip into it whenever it is empty. Before it
    /// makes one, GenerationHandler may put a chip of its own there (jam does); the kind of a new
    /// chip comes from ChipSet.GetRandomChipId, and OnChipGenerated tells the mini-logics after.
    /// </summary>
    public class SlotGenerator : MonoBehaviour
    {
        public static Action<SlotGenerator> OnChipGenerated;
        public static Action<SlotGenerator> GenerationHandler;

        public Slot slot;
        public SlotForChip slotForChip;

        Chip _lastChip;

        void Awake()
        {
            slot = GetComponent<Slot>();
            slotForChip = GetComponent<SlotForChip>();
        }

        /// <summary>
        /// True if a chip was put into the slot.
        /// </summary>
        internal bool Generate()
        {
            if (!SlotGravity.CanReceive(slot))
                return false;

            if (GenerationHandler != null)
                GenerationHandler(this);

            if (!slotForChip.GetChip())
            {
                // A new chip starts one cell above the slot, or above the last one if that is
                // still on its way down, so the chips come in as a column.
                var pos = transform.position + Vector3.up * FieldAssistant.main.CellSize;
                if (_lastChip && _lastChip.parentSlot && _lastChip.transform.position.y >= pos.y - FieldAssistant.main.CellSize)
                    pos.y = _lastChip.transform.position.y + FieldAssistant.main.CellSize;
                var chip = FieldAssistant.main.GetNewChip(slot.x, slot.y, pos, ChipSet.GetRandomChipId());
                if (!chip)
                    return false;
                _lastChip = chip;
            }

            if (OnChipGenerated != null)
                OnChipGenerated(this);
            return true;
        }
    }
}
