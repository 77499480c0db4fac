public partial class AnimalRequirement : BaseRequirement
{
    public string AnimalId { get; private set; }

    /// <summary>
    /// Stores the animal id; it can only be set here.
    /// </summary>
    public AnimalRequirement(string animalId)
    {
        AnimalId = animalId;
    }
}
