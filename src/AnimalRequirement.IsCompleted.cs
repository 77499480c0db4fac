public partial class AnimalRequirement
{
    /// <summary>
    /// Completed once the pet is unlocked; an unknown pet counts as not completed.
    /// </summary>
    public override bool IsCompleted()
    {
        var pet = GameController.Instance.MagicBox.GetPetAnimalByName(AnimalId);
        return pet != null && pet.Unlocked;
    }
}
