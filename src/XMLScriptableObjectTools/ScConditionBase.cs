using Assets.Scripts.Cutscene;
using UnityEngine;

namespace XMLScriptableObjectTools
{
    /// <summary>
    /// A condition of a stage kept as an asset (GameSettings.readFromScObj); it makes the runtime
    /// condition the XML path would read.
    /// </summary>
    public abstract class ScConditionBase : ScriptableObject
    {
        public abstract ActionConditionBase CreateActionCondition(ActionStage stage);
    }
}
