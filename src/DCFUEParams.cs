/// <summary>
/// Parameters of a daily-challenge tutorial step: the skin or the pet the challenge gave.
/// </summary>
public class DCFUEParams : FUEParams
{
    public string SkinName;
    public string PetName;
}
