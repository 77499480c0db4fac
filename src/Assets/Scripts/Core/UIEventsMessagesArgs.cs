namespace Assets.Scripts.Core
{
    /// <summary>
    /// MessagesCounterUpdated event with the number of unread messages.
    /// </summary>
    public class UIEventsMessagesArgs : UIEventsArgs
    {
        public int count;
    }
}
