using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// One stage kept as an asset: its name, its weight for the character AI, and its actions and
    /// conditions in order (ScActionBase or ScConditionBase assets).
    /// </summary>
    public class BaseStageNode : ScriptableObject
    {
        public string stageName;
        public int weight;
        public List<ScriptableObject> actions = new List<ScriptableObject>();
    }
}
