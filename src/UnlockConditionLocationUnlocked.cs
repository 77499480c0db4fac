/*
 * Unlock condition that is met once the current chapter's LocationIndex reaches the locationindex
 * attribute.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using UnityEngine;

public class UnlockConditionLocationUnlocked : UnlockConditionBase
{
    private int _locationIndex;

    public UnlockConditionLocationUnlocked()
    {
    }

    /// <summary>
    /// E.g. locationindex 3 fails in a chapter with LocationIndex 2 and holds from 3 up. Needs a
    /// current chapter.
    /// </summary>
    public override bool IsFullfilled()
    {
        Chapter currentChapter = QuestSystem.Instance.GetCurrentChapter();
        return currentChapter.LocationIndex >= _locationIndex;
    }

    public override bool ReadXml(XmlReader subtree)
    {
        try
        {
            // A missing attribute gives 0 through Convert. A non-numeric one throws, is logged,
            // and the condition is dropped.
            _locationIndex = Convert.ToInt32(subtree.GetAttribute("locationindex"));

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        return false;
    }
}
