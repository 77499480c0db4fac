/*
 * A cutscene step that asks the "GameFUE" window to unload the stage named by stageName, and
 * completes in the same call that starts it. ReadXml fills stageName and the inherited
 * DoNotWaitForFinish flag from child elements before the step runs. Start then unloads and
 * finishes at once. ForceFinish unloads too, so a skipped step leaves the same UI state as a
 * played one.
 */
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    using System;

	class ActionHideFUE : ActionBase
	{
		private UIGameFUEWindow _fueWindow;
		public string stageName;

		public ActionHideFUE()
		{
		}

		public override void Start()
		{
			base.Start();

			HideFUE();
			Finish();
		}

		public override void ForceFinish()
		{
			base.ForceFinish();

			HideFUE();
		}

		public void HideFUE()
		{
			// The window is looked up again on each call; the field only holds the result of this
			// lookup.
			_fueWindow = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
			_fueWindow.UnloadFUE(stageName);
		}

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string parameterName = string.Empty;
            string parameterValue = string.Empty;

            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element)
                    {
                        parameterName = subtree.Name;
                        // Steps from the start tag to the next node and takes its Value, so each
                        // parameter is expected as an element holding only text:
                        // <stagename>x</stagename> gives "x".
                        subtree.Read();
                        parameterValue = subtree.Value;

                        switch (parameterName)
                        {
                            case "stagename":
                                stageName = parameterValue;
                                break;

                            case "donotwaitforfinish":
                                // Convert.ToBoolean accepts "true" or "false" in any case; a value
                                // such as "1" throws FormatException and lands in the catch below.
                                DoNotWaitForFinish = Convert.ToBoolean(parameterValue);
                                break;

                            default:
                                Debug.LogFormat("Unknown parameter: {0}:{1}", parameterName, parameterValue);
                                break;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", parameterName, parameterValue);
            }

            // Reached only after a caught exception, once the failing parameter's name and value
            // have been logged. Unknown parameter names are only logged and still return true.
            return false;
        }
    }
}
