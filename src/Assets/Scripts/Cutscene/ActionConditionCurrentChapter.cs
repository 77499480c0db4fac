/*
 * Condition that passes while the quest system's current chapter id equals the chapter name read
 * from a chaptername element.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionCurrentChapter : ActionConditionBase
  {
    public string ChapterName;

    public override void Update()
    {
      // Plain string equality, evaluated on each Update, so the state drops back to false as soon
      // as the current chapter changes.
      this._state = this.ChapterName == MonoSingleton<QuestSystem>.Instance.CurrentChaperId;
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
            if (name == "chaptername")
              this.ChapterName = str;
            else
              Debug.LogFormat("Unknown parameter: {0} : {1}", name, str);
          }
        }
        // True here only means the subtree was read without an exception; an absent chaptername
        // element leaves ChapterName unset.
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
