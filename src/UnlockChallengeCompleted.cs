/*
 * Unlock condition that is met once the daily challenge named by the challengeid attribute is
 * Completed in the stored challenge history.
 */
using System;
using Assets.Scripts.Core;
using Match3;
using System.Xml;
using UnityEngine;

public class UnlockChallengeCompleted : UnlockConditionBase
{
    private string _challengeId;

    public UnlockChallengeCompleted()
    {
    }

    /// <summary>
    /// False while storage or its history is not available yet, and when no item has the id.
    /// </summary>
    public override bool IsFullfilled()
    {
        if (!StorageController.HasInstance || StorageController.Instance.DCHistory == null)
        {
            return false;
        }

        var result = StorageController.Instance.DCHistory.GetItemById(_challengeId);

        return result != null && result.CurrentState == DailyChallengeState.Completed;
    }

    /// <summary>
    /// A missing attribute leaves the id null and still returns true.
    /// </summary>
    public override bool ReadXml(XmlReader subtree)
    {
        try
        {
            _challengeId = subtree.GetAttribute("challengeid");

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        return false;
    }
}
