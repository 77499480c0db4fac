/// <summary>
/// Life of a Facebook payment: paid on the client, waiting for the server to confirm it, confirmed
/// by the server.
/// </summary>
public enum FBPaymentStatus
{
    ConsumedOnClient,
    WaitingForServer,
    ConsumedOnServer
}
