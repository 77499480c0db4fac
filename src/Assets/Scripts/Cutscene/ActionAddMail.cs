/*
 * Adds a mail by id during a cutscene, either quietly through GameController or by opening a popup
 * that must close before the action completes. Start and ForceFinish both call AddMail. Update
 * finishes the action once there is no popup, which on the quiet path happens on the first Update,
 * or once the popup window has fully closed.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionAddMail : ActionBase
    {
        public string mailId;
        public bool instantDisplay;

        /// <summary>
        /// Set only on the instant-display path, so the close callback claims a mail only when that
        /// mail was opened in a popup.
        /// </summary>
        private Mail _mail;
        private UIBaseMailPopup _mailPopup;

        public ActionAddMail() : base() { }

        public override void Start()
        {
            base.Start();
            AddMail();
        }

        public override void ForceFinish()
        {
            base.ForceFinish();
            AddMail();
        }

        public override void Update()
        {
            // Start does not finish this action, so this per-frame check is the only place it
            // completes.
            if (_mailPopup == null || _mailPopup.IsWindowCompletelyClosed())
            {
                Finish();
            }
        }

        private void AddMail()
        {
            if (instantDisplay)
            {
                _mail = GameController.Instance.MailSystem.GetMailById(mailId);
                _mailPopup = GameController.Instance.MailSystem.AddMailAndOpen(_mail, OnCloseMailPopupWindow);
            }
            else
            {
                GameController.Instance.AddMail(mailId);
            }
        }

        private void OnCloseMailPopupWindow(PopupCallbackParameters obj)
        {
            // Claims the shown mail when its popup closes, passing true; if GetMailById gave null,
            // nothing is claimed.
            if (_mail != null)
            {
                GameController.Instance.ClaimMail(_mail, true);
            }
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
                        case "mailid":
                            this.mailId = value;
                            break;
                        case "instantdisplay":
                            // Text that is not a boolean, such as yes, throws into the catch and
                            // makes ReadXml return false.
                            this.instantDisplay = Convert.ToBoolean(value);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", param, value);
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
