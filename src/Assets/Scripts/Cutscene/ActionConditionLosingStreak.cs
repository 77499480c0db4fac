/*
 * Condition that passes when the game controller's losing streak is at least a minimum read from a
 * minvalue element.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionLosingStreak : ActionConditionBase
  {
    public int minValue;

    public override void Update()
    {
      // Inclusive: with minValue 3, a streak of 3 passes and 2 fails. Without a minvalue element
      // the minimum stays 0.
      this._state = MonoSingleton<GameController>.Instance.GetLosingStreakValue() >= this.minValue;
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
            if (name == "minvalue")
              this.minValue = Convert.ToInt32(str);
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
