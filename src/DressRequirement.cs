/// <summary>
/// Requirement met once the magic box has a character skin named DressId and that skin is unlocked.
/// </summary>
public class DressRequirement : BaseRequirement
{
    public string DressId { get; private set; }

    public DressRequirement(string dressId)
    {
        DressId = dressId;
    }


    public override bool IsCompleted()
    {
        var dress = GameController.Instance.MagicBox.GetCharacterSkinByName(DressId);
        if (dress == null || !dress.Unlocked)
        {
            return false;
        }
        return true;
    }
}
