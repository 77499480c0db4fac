/*
 * Condition that passes while DateTimeUtils reports the configured time of day; the value is read
 * by name from a timeofday element.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionTimeOfDay : ActionConditionBase
  {
    public TimeOfDay timeOfDay;

    public override void Update()
    {
      // Re-evaluated on every Update rather than fixed at load time.
      this._state = DateTimeUtils.IsTimeOfDay(this.timeOfDay);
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
            // Enum.Parse is case-sensitive, and a name not in TimeOfDay throws, so ReadXml returns
            // false.
            if (name == "timeofday")
              this.timeOfDay = (TimeOfDay) Enum.Parse(typeof (TimeOfDay), str);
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
