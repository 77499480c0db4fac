/*
 * Base for cutscene conditions: Update recomputes _state from game data, GetState returns the last
 * computed value, and ReadXml records the owning stage.
 */
using Assets.Scripts.Quests;
using System;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
  public class ActionConditionBase
  {
    protected ConditionType Type;
    protected bool _state;
    public ActionStage ParentStage;

    public virtual void Update()
    {
    }

    public virtual bool GetState()
    {
      // Stays false until an override of Update sets it, so call Update before reading it.
      return this._state;
    }

    public virtual bool ReadXml(XmlReader subtree, ActionStage parent)
    {
      this.ParentStage = parent;
      return false;
    }
  }
}
