/// <summary>
/// Holds a Facebook payment id, fixed at construction, and a changeable processing status.
/// </summary>
public class FBPayment
{
    public FBPayment(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }

    public FBPaymentStatus Status { get; set; }
}
