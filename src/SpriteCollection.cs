/*
 * Asset holding named sprite groups. Lookup by name is a linear scan that returns the first match
 * or null, and it throws if name is null; lookup by index throws when out of range.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteCollection : ScriptableObject {
    public List<SpriteGroup> list;

    public SpriteGroup GetSpriteGroup(string name) {
        foreach ( var spriteGroup in list ) {
            if ( name.Equals(spriteGroup.name) ) {
                return spriteGroup;
            }
        }
        return null;
    }

    public SpriteGroup GetSpriteGroup(int index) {
        return list[index];
    }

    [System.Serializable]
    public class SpriteGroup {
        public string    name;
        public Sprite[] sprites;
    }
}
