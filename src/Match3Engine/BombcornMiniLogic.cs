/*
 * Keeps bombcorns spawning up to a per-level cap. When fewer than max are on the field and no wait
 * is active, Update registers the bombcorn chip with ChipSet at the level's chance and subscribes
 * to chip generation. Once the count reaches max, the handler removes the chip and unsubscribes.
 * OnDestroy unsubscribes so the static event drops its reference to this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class BombcornMiniLogic : LevelMiniLogic
    {
        private const int BOMBCORN_CHIP_ID = 9;

        private int _bornChance;
        private int _maxOnField;
        private bool _waitForGeneration;

        private List<MonoBehaviour> _bombcorns;

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);

            _complete = true;

            _bornChance = fd.cornSettings.chance;
            _maxOnField = fd.cornSettings.max;

            _bombcorns = FieldAssistant.main.ForceCachedItemsList(typeof(Bombcorn));
        }

        public override void ResetAll()
        {
            base.ResetAll();

            _bornChance = 0;
            _maxOnField = 0;
        }

        private void ChipGenerationHandler (SlotGenerator sg)
        {
            // With max 0, the value ResetAll sets, Update never subscribes, because a count below
            // 0 cannot occur.
            if (_waitForGeneration && _bombcorns.Count >= _maxOnField) 
            {
                ChipSet.RemoveChip(BOMBCORN_CHIP_ID);

                SlotGenerator.OnChipGenerated -= ChipGenerationHandler;

                _waitForGeneration = false;
            }
        }
 
        private void Update ()
        {
            if(_bombcorns.Count < _maxOnField && !_waitForGeneration)
            {
                _waitForGeneration = true;

                if (!ChipSet.HasChip(BOMBCORN_CHIP_ID)) 
                    ChipSet.AddExtraChip(BOMBCORN_CHIP_ID, _bornChance);

                SlotGenerator.OnChipGenerated += ChipGenerationHandler;
            }
        }

        private void OnDestroy() 
        {
            SlotGenerator.OnChipGenerated -= ChipGenerationHandler;
        }
    }
}
