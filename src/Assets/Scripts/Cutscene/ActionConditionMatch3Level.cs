/*
 * Condition that compares a configured level count with the game controller's match-3 level using
 * a comparison type; both values are read from XML.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionMatch3Level : ActionConditionBase
  {
    public int LevelCount;
    public CompareType CompareType;

    public override void Update()
    {
      // Equal passes only on an exact match, for example 10 against 10. A CompareType value
      // outside these three branches leaves _state as it was.
      if (this.CompareType == CompareType.Equal)
        this._state = this.LevelCount == MonoSingleton<GameController>.Instance.GetMatch3Level();
      else if (this.CompareType == CompareType.More)
        this._state = this.LevelCount >= MonoSingleton<GameController>.Instance.GetMatch3Level();
      else if (this.CompareType == CompareType.Less)
        this._state = this.LevelCount < MonoSingleton<GameController>.Instance.GetMatch3Level();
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
              case "match3level":
                // int.Parse throws on empty or non-numeric text; the catch logs it and ReadXml
                // returns false.
                this.LevelCount = int.Parse(str);
                break;
              case "comparetype":
                // Enum.Parse is case-sensitive and also accepts numeric strings, so a number with
                // no matching name is stored without error.
                this.CompareType = (CompareType) Enum.Parse(typeof (CompareType), str);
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
