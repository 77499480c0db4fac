/// <summary>
/// A skin whose display strings come from Language.Get with "Journal" as the second argument, keyed
/// by its Id; the unavailable name uses one shared key.
/// </summary>
public class CharacterSkin : BaseLockedObject
{
    public string LocalizedName
    {
        get { return Language.Get(string.Format("WardropeSkin.{0}.Name", this.Id), "Journal"); }
    }
    
    public string UnavailableName
    {
        get { return Language.Get("WardropeSkin.Unavailable.Name", "Journal"); }
    }

    public string LocalizedDescription
    {
        get { return Language.Get(string.Format("WardropeSkin.{0}.Desc", this.Id), "Journal"); }
    }
}
