/// <summary>
/// Kinds of event that UIMainController.NotifyActiveWindows passes to every visible window.
/// </summary>
public enum UIEventType
{
    AdsUpdated,
    BoosterPurchased,
    ChallengeUpdated,
    GameEventCompleted,
    GameEventStarted,
    MessagesCounterUpdated,
    OffersExpired,
    ProductPurchased,
    SelectFriend
}
