using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// A list of stages kept as an asset in the settings bundle: a character's idle set or a
    /// progress fix, or one cutscene of a BaseCutSceneNode.
    /// </summary>
    public class BaseNode : ScriptableObject
    {
        public List<BaseStageNode> stages = new List<BaseStageNode>();
    }
}
