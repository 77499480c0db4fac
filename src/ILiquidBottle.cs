/// <summary>
/// A bottle that is filled by collected chips: capacity is reserved when a chip starts flying to it
/// and filled in when the chip lands.
/// </summary>
public interface ILiquidBottle
{
    float ReservedCapacity { get; }

    float FillingProgress { get; }

    float FillingProgressLimit { get; }

    float Capacity { get; set; }

    bool Filled { get; }

    bool Emptied { get; }

    bool FullReserve { get; }

    void ReserveCapacity(float amount);

    void FillIn(float amount);
}
