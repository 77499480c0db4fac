/*
 * Condition that passes once quest progress reaches a minimum location index and day, both read
 * from XML. Progress is taken from the quest system's current chapter.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionMinQuestsProgress : ActionConditionBase
  {
    public int LocationIndex;
    public int DayNo;

    public override void Update()
    {
      Chapter currentChapter = MonoSingleton<QuestSystem>.Instance.GetCurrentChapter();
      // Location is compared first, so any later location passes whatever the day. Example with
      // minlocation 2 and minday 3: location 3 day 1 passes, location 2 day 3 passes, and location
      // 2 day 2 and location 1 fail.
      if (currentChapter.LocationIndex > this.LocationIndex)
        this._state = true;
      else if (currentChapter.LocationIndex == this.LocationIndex && currentChapter.GetCurrentDay().Id >= this.DayNo)
        this._state = true;
      else
        this._state = false;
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
              // The XML names minlocation and minday map to LocationIndex and DayNo.
              case "minlocation":
                this.LocationIndex = Convert.ToInt32(str);
                break;
              case "minday":
                this.DayNo = Convert.ToInt32(str);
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
