/// <summary>
/// Path a bird flies toward its end point; None stops it.
/// </summary>
public enum BirdMovementType
{
    None,
    Linear,
    Sinusoidal,
    Spiral
}
