/*
 * Forwards local notifications to the game server as Facebook notifications; cancelling and
 * registering do nothing here.
 */
using UnityEngine;

public class FacebookNotificationsSystem : INotificationSystem
{
    public void CancelAllLocalNotifications()
    {

    }

    public void RegisterForNotifications()
    {
          
    }

    public void ScheduleLocalNotification(LocalNotification localNotification)
    {
        int delay = 0;
        // A scheduledTime of zero or less keeps delay at 0, and past times give a negative delay,
        // so neither reaches the server.
        if (localNotification.scheduledTime > 0)
            delay = localNotification.scheduledTime - DateTimeUtils.GetCurrentTime();

        if(delay > 0)
        {
            GameServer.Instance.ScheduleFBNotification(localNotification.notificationTitle, delay);
        }
    }
}
