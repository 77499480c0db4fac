/*
 * Condition on a quest's completion, looked up by name through the quest system. With isComplete
 * true it passes only for a quest whose Status is Complete; with false, only for a quest that
 * exists and is not Complete.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionCompleteQuest : ActionConditionBase
  {
    public string QuestName;
    public bool isComplete;

    public override void Update()
    {
      Quest questByName = MonoSingleton<QuestSystem>.Instance.GetQuestByName(this.QuestName);
      // An unknown quest name fails in both modes, so a not-complete check does not pass for a
      // quest the system lacks.
      if (questByName == null)
      {
        this._state = false;
      }
      else
      {
        // Example: with isComplete false, a quest in any other Status gives true, and the same
        // quest gives false once it is Complete.
        bool questComplete = questByName.Status == Quest.State.Complete;
        if (this.isComplete && questComplete)
          this._state = true;
        else if (this.isComplete && !questComplete)
          this._state = false;
        else if (!this.isComplete && questComplete)
          this._state = false;
        else if (!this.isComplete)
        {
          if (questComplete)
            return;
          this._state = true;
        }
      }
    }

    public override bool ReadXml(XmlReader subtree, ActionStage parent)
    {
      base.ReadXml(subtree, parent);
      string name = string.Empty;
      string str = string.Empty;
      try
      {
        subtree.MoveToContent();
        while (subtree.Read())
        {
          if (subtree.NodeType == XmlNodeType.Element)
          {
            name = subtree.Name;
            subtree.Read();
            str = subtree.Value;
            switch (name)
            {
              // The questid element fills QuestName.
              case "questid":
                this.QuestName = str;
                break;
              case "iscomplete":
                // Convert.ToBoolean accepts "true" or "false" in any case; text such as "1"
                // throws, and ReadXml returns false.
                this.isComplete = Convert.ToBoolean(str);
                break;
              default:
                Debug.LogFormat("Unknown parameter: {0} : {1}", name, str);
                break;
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        Debug.LogError(ex.Message);
      }
      return false;
    }
  }
}
