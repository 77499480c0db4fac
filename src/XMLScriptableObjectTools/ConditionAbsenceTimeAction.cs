/*
 * Data for an absence-time condition; CreateActionCondition copies its minimum and maximum into a
 * new runtime ActionConditionAbsenceTime whose parent is the given stage.
 */
using System.Xml.Serialization;
using Assets.Scripts.Cutscene;
using UnityEngine;

namespace XMLScriptableObjectTools
{
    public class ConditionAbsenceTimeAction : ScConditionBase
    {
        public int minAbsenceTime;

        public int maxAbsenceTime;

        public override ActionConditionBase CreateActionCondition(ActionStage stage)
        {
            return new ActionConditionAbsenceTime()
            {
                minAbsenceTime = this.minAbsenceTime,
                maxAbsenceTime  = this.maxAbsenceTime,
                ParentStage = stage
            };
        }

    }
}
