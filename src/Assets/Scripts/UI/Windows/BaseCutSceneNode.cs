using System.Collections.Generic;
using Assets.Scripts.Cutscene;
using UnityEngine;

namespace Assets.Scripts.UI.Windows
{
    /// <summary>
    /// A quest hook's cutscenes kept as an asset in the settings bundle; ActionManager queues the
    /// stages of every cutscene in order.
    /// </summary>
    public class BaseCutSceneNode : ScriptableObject
    {
        public List<BaseNode> cutscenes = new List<BaseNode>();
    }
}
