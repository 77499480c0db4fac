/*
 * Describes a journal friend whose sprite and localized texts follow from its id and unlock flag.
 */
using System;
using UnityEngine;

public class JournalFriend
{
    #region properties

    public string Id { get; set; }

    public bool Unlocked { get; set; }

    public string UnlockedSprite { get; set; }

    public string LockedSprite { get; set; }

    #endregion

    #region open properties

    public string CurrentSpriteName {get {return Unlocked ? UnlockedSprite : LockedSprite; }}

    /// <summary>
    /// Looks up a per-friend key built from Id; for Id "f1" the key is JournalFriends.f1.Name, and
    /// LocalizedDescription uses the .Desc suffix.
    /// </summary>
    public string LocalizedName { get { return Language.Get(String.Format("JournalFriends.{0}.Name", Id), "Journal"); } }

    public string UnavailableName { get { return Language.Get("JournalFriends.Unavailable.Name", "Journal"); } }

    public string LocalizedDescription { get { return Language.Get(String.Format("JournalFriends.{0}.Desc", Id), "Journal"); } }

    #endregion
}
