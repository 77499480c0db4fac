/// <summary>
/// A channel for local notifications: registration, scheduling and cancelling all of them.
/// </summary>
public interface INotificationSystem
{
    void RegisterForNotifications();

    void ScheduleLocalNotification(LocalNotification localNotification);

    void CancelAllLocalNotifications();
}
