/*
 * Spawns jam pieces from field data until a total has been born. Initialize reads the chance, the
 * maximum on the field and the total, and places one jam on a random slot if the field has none.
 * Each frame, Update hooks ManualJuiceGeneration into SlotGenerator.GenerationHandler when more
 * jam may be born and there is room on the field. That handler spawns one jam at a generator whose
 * slot is empty, with the given percent chance, and then unhooks itself.
 */
using UnityEngine;

namespace Match3Engine
{
    public class JuiceMiniLogic : LevelMiniLogic
    {
        private int _bornChance;
        private int _maxOnField;
        private int _total;
        private int _bornCount;

        private bool _waitForGeneration;

        public override void Initialize(Match3Level.FieldData fd)
        {
            base.Initialize(fd);

            // Without jam data the fields stay zero, so Update never spawns and marks the logic
            // complete.
            if(fd.jam == null)
            {
                return;
            }

            _bornChance = fd.jam.chance;
            _maxOnField = fd.jam.max;
            _total = fd.jam.total;

            if (FieldAssistant.main.allJuices.Count == 0)
            {
                AddJuiceInRandPos();
            }
            else
            {
                // Jam already on the field counts as born.
                _bornCount = FieldAssistant.main.allJuices.Count;
            }
        }

        public override void ResetAll()
        {
            base.ResetAll();
            _bornChance = 0;
            _maxOnField = 0;
            _total = 0;
            _bornCount = 0;
        }

        /// <summary>
        /// Takes one off the born count, freeing room for another spawn, and marks the logic
        /// incomplete until the count reaches the total again.
        /// </summary>
        public void HideJuice(Juice juice)
        {
            if (juice)
            {
                _bornCount--;
            }
            _complete = false;
        }

        void Update()
        {
            // _waitForGeneration keeps the handler from being added twice while a spawn is
            // pending.
            if(!_waitForGeneration && _bornCount < _total && FieldAssistant.main.allJuices.Count < _maxOnField)
            {
                if (FieldAssistant.main.allJuices.Count == 0)
                {
                    AddJuiceManualGenAction();
                }
                else
                {
                    // With jam on the field, spawning waits until some jam sits in a row whose y
                    // is below half the field height.
                    foreach (Juice j in FieldAssistant.main.allJuices)
                    {
                        if(j.GetChip().parentSlot.slot.y < FieldAssistant.main.field.height / 2)
                        {
                            AddJuiceManualGenAction();
                            break;
                        }
                    }
                }
            }
            if(!_complete && _bornCount >= _total)
            {
                _complete = true;
            }
        }

        void AddJuiceManualGenAction()
        {
            _waitForGeneration = true;
            SlotGenerator.GenerationHandler += ManualJuiceGeneration;
        }

        void ManualJuiceGeneration(SlotGenerator slotGen)
        {
            if(slotGen.slotForChip.GetChip())
            {
                return;
            }
            // Example: with chance 30, a roll of 0.5 gives 50 > 30 and skips this generator; a
            // roll of 0.2 spawns.
            if (Random.value * 100f > _bornChance)
            {
                return;
            }
            _waitForGeneration = false;
            SlotGenerator.GenerationHandler -= ManualJuiceGeneration;
            // The jam spawns 0.2 units above the generator.
            FieldAssistant.main.GetNewJuice(slotGen.slot.x, slotGen.slot.y, slotGen.transform.position + new Vector3(0f,0.2f,0f));
            _bornCount++;
        }

        void AddJuiceInRandPos()
        {
            var newSlot = FieldAssistant.main.GetRandomSlotToReplaceChip(true, true);
            if (newSlot != null)
            {
                if (newSlot.GetChip())
                {
                    newSlot.GetChip().HideChip();
                }
                FieldAssistant.main.GetNewJuice(newSlot.x, newSlot.y, newSlot.transform.position);
                _bornCount++;
            }
        }

        /// <summary>
        /// The handler list is static, so this handler is removed when the object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            SlotGenerator.GenerationHandler -= ManualJuiceGeneration;
        }
    }
}
