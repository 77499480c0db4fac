/*
 * Holds a story photo's id, unlock flag and text key; its sprite name is its id.
 */
using UnityEngine;

public class StoryPhoto
{
    #region properties

    public string Id { get; set; }

    public bool Unlocked { get; set; }

    public string TextKey { get; set; }

    #endregion

    #region open properties

    public string SpriteName { get { return Id; } }

    #endregion
}
