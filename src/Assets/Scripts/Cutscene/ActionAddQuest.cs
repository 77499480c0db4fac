/*
 * Defines the addquest cutscene action. Apart from starting and completing, its only work is a
 * forced finish that returns the scene camera to its default target before going through the
 * normal start.
 */
using UnityEngine;
using System;
using System.Xml;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Only the quest name is read from XML; the action finishes as soon as it starts.
    /// </summary>
    internal class ActionAddQuest : ActionBase
    {
        public string newQuestName = string.Empty;
        public ActionAddQuest() : base() { }

        public override void Start()
        {
            base.Start();
            // Start does nothing of its own beyond the base call, so the stage sees this action
            // Completed on its next Update and removes it.
            Finish();
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void ForceFinish()
        {
            // FindObjectOfType searches the loaded scene on each call. base.ForceFinish is not
            // called; Start stands in for it, so the action ends through Finish as usual.
            CameraController instance = UnityEngine.Object.FindObjectOfType<CameraController>();
            instance.ResetTargetTransform(CameraController.CommandPriority.Default);
            Start();
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string param = string.Empty;
            string value = string.Empty;

            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                        continue;

                    param = subtree.Name;
                    subtree.Read();
                    value = subtree.Value;
                    switch (param)
                    {
                        // Stored in newQuestName; no other element name is recognised, and any
                        // others are only logged.
                        case "name":
                            newQuestName = value;
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", param, value);
                            break;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", param, value);
            }

            return false;
        }
    }
}
