/// <summary>
/// Adds no members: it gives the day-completed reward window its own type, with all behavior
/// inherited from UIMultiRewardPopup.
/// </summary>
public class UIDayCompletedRewardPopup : UIMultiRewardPopup
{
}
