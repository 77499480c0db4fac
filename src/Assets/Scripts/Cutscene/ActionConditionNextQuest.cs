/*
 * Condition that passes while a quest with the configured id is among the available quests of the
 * current chapter's current day. The id comes from a nextquestname element.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionNextQuest : ActionConditionBase
  {
    public string NextQuestName;
    public bool isComplete;

    public override void Update()
    {
      // Reset first, so a quest that has left the available list clears the state on the next
      // Update. The loop sets true on any match and does not stop early.
      this._state = false;
      foreach (Quest quest in MonoSingleton<QuestSystem>.Instance.GetCurrentChapter().GetCurrentDay().GetAvailableQuests())
      {
        if (quest.Id == this.NextQuestName)
          this._state = true;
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
            if (name == "nextquestname")
              this.NextQuestName = str;
            else
              Debug.LogFormat("Unknown parameter: {0} : {1}", name, str);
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
