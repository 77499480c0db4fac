/*
 * Keeps nuts coming onto the field. Whenever fewer than _maxOnField nuts are present, Update adds
 * the extra chip with id 6 to the chip set at _bornChance and subscribes to
 * SlotGenerator.OnChipGenerated. The handler removes that chip and unsubscribes once enough nuts
 * exist.
 */
using UnityEngine;
using Match3Engine;

namespace Match3Engine
{
    public class NutsMiniLogic : LevelMiniLogic
    {
        int _bornChance = 0;
        int _maxOnField = 0;
        bool _waitForGeneration = false;

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);
            _complete = true;
            _bornChance = fd.nuts.chance;
            _maxOnField = fd.nuts.max;
        }

        public override void ResetAll()
        {
            base.ResetAll();
            _bornChance = 0;
            _maxOnField = 0;
        }

        void ChipGenerationHandler(SlotGenerator sg)
        {
            // Runs after each generated chip. Unsubscribing here and clearing _waitForGeneration
            // lets Update arm the cycle again when the count drops.
            if (_waitForGeneration && FieldAssistant.main.allNuts.Count >= _maxOnField)
            {
                ChipSet.RemoveChip(6);
                SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
                _waitForGeneration = false;
            }
        }

        void Update()
        {
            // _waitForGeneration stops a second subscription. With _maxOnField at 0, the cycle is
            // never armed.
            if (FieldAssistant.main.allNuts.Count < _maxOnField && !_waitForGeneration)
            {
                _waitForGeneration = true;
                if (!ChipSet.HasChip(6))
                {
                    ChipSet.AddExtraChip(6, _bornChance);
                }
                SlotGenerator.OnChipGenerated += ChipGenerationHandler;
            }
        }

        void OnDestroy()
        {
            // The event is static, so without this the handler of a destroyed component would
            // still be called.
            SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
        }
    }
}
