/*
 * An offer made of several mini packs, built from its "group" JSON array, each created with this
 * offer's OfferVersion. It is available only when the base check passes, IAP is initialized, every
 * pack is initialized and at least one pack is not sold out; Use itself does nothing.
 */
using System.Linq;
using SimpleJSON;

public class CombinedSpecialOffer : SpecialOffer
{
    public SpecialOfferMiniPack[] miniPacks;

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);

        JSONArray group = json["group"].AsArray;
        miniPacks = new SpecialOfferMiniPack[group.Count];

        for (int i = 0; i < group.Count; ++i)
        {
            JSONNode partJson = group[i];

            SpecialOfferMiniPack spo = SpecialOfferMiniPack.CreateSpecialOfferByJSON(partJson, OfferVersion);

            miniPacks[i] = spo;
        }
    }

    public override string GetPercentText()
    {
        return "!!!";
    }

    public override void Use()
    {
    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        if (!base.IsAvailableOnLocation(location))
        {
            return false;
        }

        if (!MonoSingleton<IapController>.Instance.IsInitialized())
        {
            return false;
        }

        if (miniPacks.Any(x => !x.IsInitialized()))
        {
            return false;
        }

        // An empty group also ends here: All is true for no elements, so such an offer is never
        // available.
        if (miniPacks.All(x => x.IsSoldOut()))
        {
            return false;
        }

        return true;
    }
}
