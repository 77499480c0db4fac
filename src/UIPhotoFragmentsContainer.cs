/// <summary>
/// Keys fragments by Id. UpdateContainer adds any fragment the container does not already hold,
/// never removes any, then refreshes the position and sprite of every held element.
/// </summary>
public class UIPhotoFragmentsContainer : UIContainer<UIPhotoFragment, PhotoFragment>
{
    protected override string GetKey(PhotoFragment origin)
    {
        return origin.Id;
    }

    public void UpdateContainer(System.Collections.Generic.IEnumerable<PhotoFragment> fragments)
    {
        foreach (PhotoFragment fragment in fragments)
        {
            if (!Contains(fragment))
            {
                Add(fragment);
            }
        }
        Foreach(x => x.UpdateFragment());
    }
}
