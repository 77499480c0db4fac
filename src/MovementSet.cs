using System;

/// <summary>
/// A movement an animal may pick and its weight in the random pick (0 leaves it out).
/// </summary>
[Serializable]
public class MovementSet
{
    public BirdMovementType type;
    public int weight;
}
