using System;
using SimpleJSON;

/// <summary>
/// One save conflict being resolved for an account: the resolver behaviour, both saves and the
/// callback that gets the outcome.
/// </summary>
public class ConflictCase
{
    public GameServerAccount account;

    public Action<ResolveResult> callback;

    public BaseResolverBehaviour behaviour;

    public JSONClass localState;

    public SaveData serverSave;

    /// <summary>
    /// The account whose server save is loaded for the comparison.
    /// </summary>
    public virtual GameServerAccount GetSyncAccount()
    {
        return account;
    }
}
