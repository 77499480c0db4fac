/*
 * Base class for the player segments that offers target. CreateSegmentByJSON picks the depositor
 * or non-depositor subclass from the isDepositor flag. It then calls InitByJSON, which sets the id
 * here and the limits in the subclass. IAPHistory looks up the storage controller's history on
 * every read.
 */
using Assets.Scripts.Core;
using SimpleJSON;

public abstract class OfferSegment {
    public static OfferSegment CreateSegmentByJSON(JSONNode json) {
        bool isDepositor = json["isDepositor"].AsBool;

        OfferSegment segment = isDepositor
            ? (OfferSegment)new DepositorSegment()
            : new NonDepositorSegment();

        segment.InitByJSON(json);
        return segment;
    }

    public string Id { get; private set; }

    public abstract bool IsDepositor { get; }

    protected IAPHistory IAPHistory {
        get { return MonoSingleton<StorageController>.Instance.IAPHistory; }
    }

    public abstract bool IsActive();

    public virtual void InitByJSON(JSONNode json) {
        Id = (string)json["id"];
    }
}
