/*
 * Counts ad views per ad location, keeping at most one record per location. AddView either starts
 * a record at the current time with one view or increments the existing one. WriteAdsItem seeds
 * records from stored values but never replaces one already present. GetDayViews returns 0 for a
 * missing or expired record and removes the expired one, so the next AddView starts a new window.
 * Expiry is checked only in GetDayViews, so AddView keeps incrementing an expired record until
 * that is called.
 */
using System.Collections.Generic;

public class AdsHistory
{
    private Dictionary<AdLocation, AdsHistoryItem>  _items = new Dictionary<AdLocation, AdsHistoryItem>();

    public class AdsHistoryItem
    {
        public AdLocation Location { get; private set; }
        public int DayStartTime { get; private set; }
        public int DayViews { get; private set; }

        public AdsHistoryItem(AdLocation location, int dayStartTime, int dayViews)
        {
            Location = location;
            DayStartTime = dayStartTime;
            DayViews = dayViews;
        }

        public void AddView()
        {
            DayViews++;
        }

        public bool IsExpired()
        {
            // Expiry is strict: with a start of 1000, the record expires once the current time
            // reaches 87401.
            return DateTimeUtils.GetCurrentTime() > DayStartTime + 86400;
        }
    }

    public IEnumerable<AdsHistoryItem> GetItems()
    {
        return _items.Values;
    }

    public void WriteAdsItem(int locationId, int daysStartTime, int daysViews)
    {
        var adLocation = (AdLocation)locationId;
        if ( _items.ContainsKey(adLocation) == false)
            _items.Add(adLocation, new AdsHistoryItem(adLocation, daysStartTime, daysViews));
    }

    public void AddView(AdLocation location)
    {
        AdsHistoryItem historyItem;
        bool isItemExists = _items.TryGetValue(location, out historyItem);

        if (isItemExists)
        {
            historyItem.AddView();
        }
        else
        {
            _items.Add(location, new AdsHistoryItem(location, DateTimeUtils.GetCurrentTime(), 1));
        }
    }

    public int GetDayViews(AdLocation location)
    {
        AdsHistoryItem historyItem;
        bool isItemExists = _items.TryGetValue(location, out historyItem);

        if (isItemExists)
        {
            if (historyItem.IsExpired())
            {
                _items.Remove(location);
                return 0;
            }

            return historyItem.DayViews;
        }

        return 0;
    }
}
