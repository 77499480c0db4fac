/*
 * Condition that passes once a named building exists in the game controller's locations and
 * reports IsCustomizable; the name comes from a buildingname element.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  internal class ActionConditionBuildingComplite : ActionConditionBase
  {
    public string BuildingName;

    public override void Update()
    {
      Building buildingByName = MonoSingleton<GameController>.Instance.Locations.GetBuildingByName(this.BuildingName);
      // A name that matches no building gives false rather than an exception.
      this._state = buildingByName != null && buildingByName.IsCustomizable();
    }

    public override bool ReadXml(XmlReader subtree, ActionStage parent)
    {
      base.ReadXml(subtree, parent);
      string name = string.Empty;
      string str = string.Empty;
      try
      {
        subtree.MoveToContent();
        // The first Read steps past the subtree's root, so only its child elements are matched.
        // Unknown names are logged and skipped, not treated as a failure.
        while (subtree.Read())
        {
          if (subtree.NodeType == XmlNodeType.Element)
          {
            name = subtree.Name;
            subtree.Read();
            str = subtree.Value;
            if (name == "buildingname")
              this.BuildingName = str;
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
