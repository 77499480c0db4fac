/*
 * Gives each saves-resolving case its own settings. Each subclass fixes four things: whether it is
 * the mismatch case, which auto-merge mode it reports, the resolve status it reports, and a debug
 * name. Subclasses that do not override the status or the title and description localization keys
 * fall back to the generic resolving values defined here. Callers read these values to decide
 * whether to merge automatically and which texts to show.
 */
using UnityEngine;

public abstract class BaseResolverBehaviour
{
    // Disabled if account was bind to FB.
    public bool IsAutoMergeRequired()
    {
        // Only non-mismatch behaviours can auto-merge, so OnMismatchResolverBehaviour never does,
        // whatever mode it reports.
        return !IsMismatchBehaviour() && !FacebookActions.IsFacebookLoggedIn();
    }

    public abstract bool IsMismatchBehaviour();
    public abstract AutoMergeBehaviour GetAutoMergeBehaviour();

    public virtual ResolveStatus GetResolvingStatus()
    {
        return ResolveStatus.ResolvingSaves;
    }

    public virtual string GetTitleTextKey()
    {
        return "SavesResolver.Title";
    }

    public virtual string GetDescTextKey()
    {
        return "SavesResolver.ServerDescription";
    }

    public abstract string GetDebugName();
}

public class OnStartResolverBehaviour : BaseResolverBehaviour
{
    public override bool IsMismatchBehaviour()
    {
        return false;
    }

    public override AutoMergeBehaviour GetAutoMergeBehaviour()
    {
        // OnStart, OnConnect and OnMap all keep local saves; OnStart and OnMap also share the base
        // status and text keys.
        return AutoMergeBehaviour.KeepLocalSaves;
    }

    public override string GetDebugName()
    {
        return "OnStart";
    }
}

public class OnMismatchResolverBehaviour : BaseResolverBehaviour
{
    public override bool IsMismatchBehaviour()
    {
        return true;
    }

    public override AutoMergeBehaviour GetAutoMergeBehaviour()
    {
        // Agrees with IsAutoMergeRequired, which is already false for this class.
        return AutoMergeBehaviour.Disabled;
    }

    public override ResolveStatus GetResolvingStatus()
    {
        return ResolveStatus.ResolvingSavesOnMismatch;
    }

    public override string GetDebugName()
    {
        return "OnMismatch";
    }

    public override string GetTitleTextKey()
    {
        return "SavesResolver.TitleMismatch";
    }

    public override string GetDescTextKey()
    {
        return "SavesResolver.DescMismatch";
    }
}

// Resolves with server when internet connection becomes available.
public class OnConnectResolverBehaviour : BaseResolverBehaviour
{
    public override bool IsMismatchBehaviour()
    {
        return false;
    }

    public override AutoMergeBehaviour GetAutoMergeBehaviour()
    {
        return AutoMergeBehaviour.KeepLocalSaves;
    }

    public override string GetDebugName()
    {
        return "OnInternetBecameAvailable";
    }

    public override ResolveStatus GetResolvingStatus()
    {
        return ResolveStatus.ResolvingSavesOnInternetBecameAvailable;
    }
}

public class OnMapResolverBehaviour : BaseResolverBehaviour
{
    public override bool IsMismatchBehaviour()
    {
        return false;
    }

    public override AutoMergeBehaviour GetAutoMergeBehaviour()
    {
        return AutoMergeBehaviour.KeepLocalSaves;
    }

    public override string GetDebugName()
    {
        // Apart from this name, this class behaves exactly like OnStartResolverBehaviour.
        return "OnMap";
    }
}
