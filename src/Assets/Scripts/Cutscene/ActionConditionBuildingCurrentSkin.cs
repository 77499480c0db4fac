/*
 * Condition that compares a named building's CurrentSkin with a configured skin name, both read
 * from XML, and fails when the building cannot be found.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionBuildingCurrentSkin : ActionConditionBase
  {
    public string BuildingName;
    public string BuildingCurrentSkin;

    public override void Update()
    {
      Building buildingByName = MonoSingleton<GameController>.Instance.Locations.GetBuildingByName(this.BuildingName);
      // A missing building yields false; otherwise the two strings must match exactly, case
      // included, so "Red" does not match "red".
      if (buildingByName == null)
        this._state = false;
      else
        this._state = buildingByName.CurrentSkin == this.BuildingCurrentSkin;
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
            // Each child element's text is stored as-is. A repeated element overwrites the earlier
            // value, and the two elements may come in either order.
            switch (name)
            {
              case "buildingname":
                this.BuildingName = str;
                break;
              case "buildingcurrentskin":
                this.BuildingCurrentSkin = str;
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
