using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using UnityEngine;

namespace XMLScriptableObjectTools
{
    /// <summary>
    /// An action of a stage kept as an asset (GameSettings.readFromScObj); it makes the runtime
    /// action the XML path would read.
    /// </summary>
    public abstract class ScActionBase : ScriptableObject
    {
        public abstract ActionBase CreateAction(Quest parent, ActionStage stage);
    }
}
