/*
 * Unlock condition that is met once the player's match-3 level from GameController reaches the
 * minmatch3level attribute.
 */
using System;
using System.Xml;
using UnityEngine;
using Assets.Scripts.Quests;
using Match3;

public class UnlockConditionMatch3LevelCompleted : UnlockConditionBase
{
    public int match3LevelIndex;

    public UnlockConditionMatch3LevelCompleted()
    {

    }

    /// <summary>
    /// E.g. minmatch3level 10 holds at level 10 or above.
    /// </summary>
    public override bool IsFullfilled()
    {
        var currentMatch3Level = GameController.Instance.GetMatch3Level();
        return currentMatch3Level >= match3LevelIndex;
    }

    public override bool ReadXml(XmlReader subtree)
    {
        try
        {
            // A missing attribute gives 0. A non-numeric one throws, is logged, and ReadXml
            // returns false, so the condition is dropped.
            match3LevelIndex = Convert.ToInt32(subtree.GetAttribute("minmatch3level"));

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        return false;
    }
}
