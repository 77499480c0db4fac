/// <summary>
/// Kind of an animal; its number is the animal's position in AnimalsDataBase.animals, which is
/// how a removed animal finds its data to spawn again. Every animal moves with BirdMovement.
/// </summary>
public enum AnimalType
{
    Bird
}
