/*
 * Holds a photo's fragments and answers lock queries over them; JournalController fills it from
 * XML and replays saved fragment ids through ApplyProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HistoricalPhoto
{
    public List<PhotoFragment> fragments = new List<PhotoFragment>();

    #region properties

    public string Id { get; set; }

    #endregion

    public IEnumerable<PhotoFragment> GetUnlockedFragments()
    {
        return fragments.Where(x => x.Unlocked);
    }

    public bool IsAllFragmentsUnlocked()
    {
        return fragments.All(x => x.Unlocked);
    }

    public bool IsAllFragmentsLocked()
    {
        return fragments.All(x => !x.Unlocked);
    }

    /// <summary>
    /// Picks uniformly among fragments still locked; with none locked the array is empty, so
    /// callers check IsAllFragmentsUnlocked first.
    /// </summary>
    public PhotoFragment GetRandomPhotoFragment()
    {
        var unlocked = fragments.Where(x => !x.Unlocked).ToArray();
        return unlocked[UnityEngine.Random.Range(0, unlocked.Length)];
    }

    public void ApplyProgress(List<string> list)
    {
        foreach (var s in list)
            foreach (var fragment in fragments)
                if (fragment.Id == s)
                    fragment.Unlocked = true;
    }
}
