/*
 * Reads the mail table once, when the object is built, from a settings XML asset into a dictionary
 * keyed by mail id, then serves lookups and opens popups from it. ReadXml takes each mail
 * element's attributes and then walks that element's children to build its coin and booster
 * rewards. GetMailById and AddMailAndOpen both use that table, so a missing asset leaves it empty,
 * and every lookup then returns null while AddMailAndOpen only runs the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.AI
{
    // Holds the mail table read from mails.xml in the settings bundle and opens mail popups:
    // <mails>
    //   <mail id="MissingFor3Days" prefab="..." icon="..." uisprite="..." title="..." text="..." button="...">
    //     <coins amount="100"/>
    //     <booster type="Hammer" amount="1"/>
    //   </mail>
    // </mails>
    public class MailSystem
    {
        private const string XML_NAME = "mails";

        private Dictionary<string, Mail> _mails = new Dictionary<string, Mail>();

        public MailSystem()
        {
            // The load result is ignored, so a missing asset or bad XML gives an empty or partial
            // table with no error passed to callers.
            ReadXml();
        }

        /// <summary>
        /// Null when no mail has this id.
        /// </summary>
        public Mail GetMailById(string id)
        {
            Mail mail;
            // TryGetValue sets mail to null on a miss; a null id throws ArgumentNullException from
            // the dictionary.
            _mails.TryGetValue(id, out mail);
            return mail;
        }

        /// <summary>
        /// Adds the mail's popup under the game window the first time, then opens it. With no mail
        /// there is no popup: the callback runs at once and null is returned, so the steps waiting
        /// for it go on.
        /// </summary>
        public UIBaseMailPopup AddMailAndOpen(Mail mail, Action<PopupCallbackParameters> onClose)
        {
            if (mail == null)
            {
                onClose(new PopupCallbackParameters());
                return null;
            }

            // Windows are found by prefab name, so all mails that share a prefab share one popup,
            // which is loaded from Resources/MailWindows only once.
            if (!UIMainController.Instance.HasWindow(mail.PrefabName))
            {
                GameObject mailWindowPrefab = Resources.Load<GameObject>("MailWindows/" + mail.PrefabName);
                UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
                gameWindow.AddChildPopup(mailWindowPrefab.GetComponent<UIBaseWindow>());
            }

            UIBaseMailPopup popup = UIMainController.Instance.GetWindow<UIBaseMailPopup>(mail.PrefabName);
            popup.OpenMailPopup(mail, onClose);
            return popup;
        }

        private bool ReadXml()
        {
            TextAsset xmlasset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, XML_NAME);
            if (!xmlasset)
            {
                Debug.Log("Problem loading mails XML");
                return false;
            }

            MemoryStream mst = new MemoryStream(xmlasset.bytes);
            // Both the reader and the stream are closed in the finally block, whatever happens
            // while reading.
            XmlReader xmlread = XmlReader.Create(mst);

            try
            {
                xmlread.MoveToContent();
                // ReadToFollowing finds mail elements at any depth, in document order, and returns
                // false at the end.
                while (xmlread.ReadToFollowing("mail"))
                {
                    var mail = new Mail
                    {
                        Id = xmlread.GetAttribute("id"),
                        PrefabName = xmlread.GetAttribute("prefab"),
                        IconName = xmlread.GetAttribute("icon"),
                        UISpriteName = xmlread.GetAttribute("uisprite"),
                        TitleTextKey = xmlread.GetAttribute("title"),
                        MailTextKey = xmlread.GetAttribute("text"),
                        ButtonTextKey = xmlread.GetAttribute("button")
                    };

                    // The subtree stops the reward loop at this mail's end tag; closing it moves
                    // the outer reader past this mail, so the next search starts after it.
                    var subread = xmlread.ReadSubtree();
                    subread.MoveToContent();
                    while (subread.Read())
                    {
                        if (subread.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }

                        switch (subread.Name)
                        {
                            case "coins":
                                // A missing amount converts to 0, while a non-numeric one throws
                                // FormatException and ends the whole load.
                                mail.Rewards.Add(new CoinsMailReward { Amount = Convert.ToInt32(subread.GetAttribute("amount")) });
                                break;
                            case "booster":
                                mail.Rewards.Add(new BoosterMailReward
                                {
                                    Type = (BoosterType)Enum.Parse(typeof(BoosterType), subread.GetAttribute("type"), true),
                                    Amount = Convert.ToInt32(subread.GetAttribute("amount"))
                                });
                                break;
                            default:
                                // Unknown elements are logged and skipped, and the mail is still
                                // added with the rewards it has.
                                Debug.LogFormat("Unknown mail reward: {0}", subread.Name);
                                break;
                        }
                    }
                    subread.Close();

                    // On duplicate ids the first mail wins.
                    if (!_mails.ContainsKey(mail.Id))
                    {
                        _mails.Add(mail.Id, mail);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Mails read before the error stay in the table, and the method returns false.
                Debug.LogError(e.Message);
            }
            finally
            {
                xmlread.Close();
                mst.Close();
            }

            return false;
        }
    }
}
