/// <summary>
/// A conflict between the current account and another game account already bound to the social
/// service named by reason; the other account's save is the one compared.
/// </summary>
public class AccountsConflictCase : ConflictCase
{
    public GameServerAccount conflictAccount;

    public string reason;

    public override GameServerAccount GetSyncAccount()
    {
        return conflictAccount;
    }
}
