/*
 * Shows and hides scene objects by animation name. Start hides every assigned object, then
 * SetActiveGameObject switches the matching entries; the CallEvent state behaviour calls it on
 * state enter and exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationObjectsActivator : MonoBehaviour
{
    [System.Serializable]
    public struct AnimationObjectData
    {
        public string animName;
        public GameObject gObject;
    }

    public List<AnimationObjectData> animObjects;

    /// <summary>
    /// When true, each call first hides every listed object, so a matching object ends up the only
    /// one visible.
    /// </summary>
    public bool OnlyOneObjActive = true;
    public void Start()
    {
        foreach (var animObj in animObjects)
        {
            if (animObj.gObject == null)
            {
                continue;
            }

            animObj.gObject.SetActive(false);
        }
    }
    
    public void SetActiveGameObject(string animName, bool isActive)
    {
        foreach (var animObj in animObjects)
        {
            if (animObj.gObject == null)
            {
                continue;
            }

            if (OnlyOneObjActive)
            {
                animObj.gObject.SetActive(false);
            }

            // Every entry whose name matches is set, so duplicate names toggle together; passing
            // false with OnlyOneObjActive set leaves everything hidden.
            if (animObj.animName.Equals(animName))
            {
                animObj.gObject.SetActive(isActive);
            }
        }
    }
}
