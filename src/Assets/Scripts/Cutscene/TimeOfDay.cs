namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Part of the day tested by the "timeofday" cutscene condition through
    /// DateTimeUtils.IsTimeOfDay; the XML names a member exactly (the parse is case-sensitive).
    /// </summary>
    public enum TimeOfDay
    {
        Morning,
        Day,
        Evening,
        Night
    }
}
