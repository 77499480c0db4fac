/*
 * Keeps the stored progress of each challenge, keyed by challenge id, plus the tutorial step
 * number. An update either changes the existing item in place or adds a new one, so each id has at
 * most one item. DailyChallengeSystem reads and prunes these items when server data arrives and
 * keeps its FUE step here.
 */
using System.Collections.Generic;
using Match3;

public class DailyChallengeHistory
{
    private int fueStep;
    private Dictionary<string, DailyChallengeHistoryItem> _items = new Dictionary<string, DailyChallengeHistoryItem>();
    
    public void UpdateDailyChallengeHistoryItem(string id, int m3Index, DailyChallengeState state, int endTime, bool m3Started)
    {
        DailyChallengeHistoryItem item;
        if (_items.TryGetValue(id, out item))
        {
            item.Update(m3Index, state, endTime, m3Started);
        }
        else
        {
            _items.Add(id, new DailyChallengeHistoryItem(id, m3Index, state, endTime, m3Started));
        }
    }
    
    /// <summary>
    /// Takes the state as an integer code; the cast accepts any value, even one with no named
    /// state.
    /// </summary>
    public void AddDailyChallengehistoryItem(string id, int m3Index, int stateCode, int endTime, bool m3Started = false){
        UpdateDailyChallengeHistoryItem(id, m3Index, (DailyChallengeState) stateCode, endTime, m3Started:m3Started);
    }
    
    public class DailyChallengeHistoryItem
    {
        public DailyChallengeHistoryItem(string id, int m3Index, DailyChallengeState state, int endTime, bool m3LevelStarted = false)
        {
            Id = id;
            M3Index = m3Index;
            CurrentState = state;
            EndTime = endTime;
            Match3LevelStarted = m3LevelStarted;
        }
        public string Id { get; private set; }
        public int M3Index { get; set; }
        public DailyChallengeState CurrentState { get; set; }
        public int CurrentStateCode
        {
            get { return (int)CurrentState; }
        }
        public int EndTime { get; set; }
        public bool Match3LevelStarted { get; set; }
        /// <summary>
        /// Overwrites every mutable field; leaving out m3LevelStarted resets it to false.
        /// </summary>
        public void Update(int m3I, DailyChallengeState state, int endTime, bool m3LevelStarted = false)
        {
            M3Index = m3I;
            CurrentState = state;
            EndTime = endTime;
            Match3LevelStarted = m3LevelStarted;
        }
    }
    
    public void ApplyFueProgress(int step)
    {
        fueStep = step;
    }

    public int GetFueStep()
    {
        return fueStep;
    }

    /// <summary>
    /// Returns a live view of the dictionary values, not a copy.
    /// </summary>
    public IEnumerable<DailyChallengeHistoryItem> GetItems()
    {
        return _items.Values;
    }
    
    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public DailyChallengeHistoryItem GetItemById(string id)
    {
        if (_items.ContainsKey(id))
        {
            return _items[id];
        }

        return null;
    }

    /// <summary>
    /// Removing an unknown id does nothing.
    /// </summary>
    public void RemoveById(string id)
    {
        _items.Remove(id);
    }
}
