/*
 * A cutscene step that shows the stage named by stageName in the "GameFUE" window, either right
 * away or through the garden scene's game event queue. With immediately set, the window is opened
 * and the stage loaded in the same call. Otherwise a highest-priority popup event is queued that
 * does the same when the queue runs it. Either way the step finishes at once without waiting for
 * the window, and ForceFinish also shows or queues the stage.
 */
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    using System;

	class ActionShowFUE : ActionBase
	{
        private UIGameFUEWindow _fueWindow;
		public string stageName;
		public bool immediately;

		public ActionShowFUE()
		{
		}

		public override void Start()
		{
			base.Start();

			ShowFUE();
			Finish();
		}

		public override void ForceFinish()
		{
			base.ForceFinish();

			ShowFUE();
		}

		public void ShowFUE()
		{
			// Defaults to false, so the queued path is used unless the XML sets immediately to
			// true.
			if(immediately)
			{
				_fueWindow = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
				_fueWindow.OpenWindow();
				// No callback is passed to LoadFUE, so nothing here learns when the stage has
				// loaded.
				_fueWindow.LoadFUE(stageName, null);
			}
			else
			{
				// Queues a popup event for "GameFUE" with Highest priority and stageName as its
				// last argument. The lambda is given the window and opens it and loads the stage.
				// It reads stageName when it runs, not when it is queued, because it captures this
				// instance.
				GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIGameFUEWindow>("GameFUE", 
					x=>
					{
						x.OpenWindow();
						x.LoadFUE(stageName, null);
					},
					GameEventsPriority.Highest, stageName
				));
			}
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
                        subtree.Read();
                        parameterValue = subtree.Value;

                        switch (parameterName)
                        {
                            case "stagename":
                                stageName = parameterValue;
                                break;

							case "immediately":
								immediately = Convert.ToBoolean(parameterValue);
								break;

                            case "donotwaitforfinish":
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

            return false;
        }
    }
}
