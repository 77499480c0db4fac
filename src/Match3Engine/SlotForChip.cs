using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// The chip holder of a slot, on the slot's GameObject. A chip belongs to one holder at a time:
    /// setting it here takes it out of the holder it was in, unless that holder already took
    /// another chip.
    /// </summary>
    public class SlotForChip : MonoBehaviour
    {
        public Slot slot;

        Chip _chip;

        void Awake()
        {
            slot = GetComponent<Slot>();
        }

        public Chip GetChip()
        {
            return _chip;
        }

        /// <summary>
        /// The chip keeps its position and moves to this slot by itself (Chip.Update).
        /// </summary>
        public void SetChip(Chip chip)
        {
            _chip = chip;
            if (SessionAssistant.main)
                SessionAssistant.main.changes++;
            if (!chip)
                return;

            var from = chip.parentSlot;
            if (from && from != this && from.GetChip() == chip)
                from._chip = null;
            chip.parentSlot = this;
            if (chip.transform.parent != transform.parent)
                chip.transform.SetParent(transform.parent, true);
            chip.move = (chip.transform.position - transform.position).sqrMagnitude > 0.0001f;
        }
    }
}
