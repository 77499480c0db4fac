/*
 * Extends a store offer with audience segments: InitByJSON resolves the ids in the "segments"
 * array to shared OfferSegment objects, and availability then also requires at least one of those
 * segments to be active.
 */
using System.Linq;
using SimpleJSON;

public class AdvancedStoreSpecialOffer : StoreSpecialOffer
{
    private System.Collections.Generic.List<OfferSegment> _segments = new System.Collections.Generic.List<OfferSegment>();

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);
        LinkSegments(json["segments"]);
    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        if (!base.IsAvailableOnLocation(location))
        {
            return false;
        }

        // With no linked segments, Any returns false, so such an offer is never available.
        return _segments.Any(x => x.IsActive());
    }

    private void LinkSegments(JSONNode json)
    {
        int count = json.Count;
        if (count > 0)
        {
            for (int arrIdx = 0; arrIdx < json.Count; ++arrIdx)
            {
                string segmentIdStr = (string)json[arrIdx];

                // Ids the offer system does not know are skipped instead of stored, so the list
                // never holds null.
                OfferSegment segment = MonoSingleton<GameController>.Instance.SpecialOffers.GetSegmentById(segmentIdStr);
                if (segment != null)
                {
                    _segments.Add(segment);
                }
            }
        }
    }
}
