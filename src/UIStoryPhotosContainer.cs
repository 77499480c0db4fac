/*
 * Syncs pooled photo views, keyed by photo id, with all story photos from the journal. Photos not
 * yet shown are added, and every photo's view refreshes its image.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIStoryPhotosContainer : UIContainerWithPool<UIStoryPhoto, StoryPhoto>
{
    protected override string GetKey(StoryPhoto origin)
    {
        return origin.Id;
    }

    public void UpdateContainer()
    {
        var photos = MonoSingleton<GameController>.Instance.Journal.GetAllStoryPhotos();
        foreach (var photo in photos)
        {
            if (!this.Contains(photo))
            {
                this.Add(photo);
            }

            this.GetByOrigin(photo).UpdateImage();
        }
    }
}
