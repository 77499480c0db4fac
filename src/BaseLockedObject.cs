/// <summary>
/// Holds unlock, availability and applied flags for an item whose Id doubles as its sprite name;
/// new items start available in the shop.
/// </summary>
public class BaseLockedObject
{
    public BaseLockedObject()
    {
        AvailableInMyShop = true;
    }

    public string Id { get; set; }
    public string CharacterName { get; set; }

    public bool Unlocked { get; set; }

    public bool Available { get; set; }

    public bool AvailableInMyShop { get; set; }

    public bool Applied { get; set; }

    public string SpriteName
    {
        get { return Id; }
    }


    public virtual void ChangeLockedObjectStatus()
    {
    }
}
