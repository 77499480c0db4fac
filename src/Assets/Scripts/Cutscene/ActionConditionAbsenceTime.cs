/*
 * Cutscene condition that passes while the game controller's absence time in minutes lies inside a
 * configured inclusive range. ReadXml fills the limits from child elements of an XML subtree, and
 * Update refreshes the state.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionAbsenceTime : ActionConditionBase
  {
    public int minAbsenceTime;
    public int maxAbsenceTime;

    public override void Update()
    {
      // Both ends are inclusive. With min 60 and max 120, an absence of 60 or 120 passes and 121
      // fails; if min is above max, no value passes.
      this._state = MonoSingleton<GameController>.Instance.AbsenceTimeInMinutes >= this.minAbsenceTime && MonoSingleton<GameController>.Instance.AbsenceTimeInMinutes <= this.maxAbsenceTime;
    }

    public override bool GetState()
    {
      return base.GetState();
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
            // Steps from the element to its text node so that Value holds the element's content;
            // Convert.ToInt32 throws on non-numeric text, and the catch then makes ReadXml return
            // false.
            subtree.Read();
            str = subtree.Value;
            switch (name)
            {
              case "minabsencetime":
                this.minAbsenceTime = Convert.ToInt32(str);
                break;
              case "maxabsencetime":
                this.maxAbsenceTime = Convert.ToInt32(str);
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
