/*
 * Schedules Android local notifications through the Area730 plugin. It turns each absolute
 * scheduled time into a delay and gives each notification a new id that is kept across runs in
 * PlayerPrefs.
 */
using UnityEngine;

public class AndroidNotificationSystem : INotificationSystem
{
    private const string PP_ANDROID_LAST_NOTIFICATION_ID = "AndroidLastNotificationId";

    public void CancelAllLocalNotifications()
    {
        Area730.Notifications.AndroidNotifications.cancelAll();
    }

    public void RegisterForNotifications()
    {
          
    }

    public void ScheduleLocalNotification(LocalNotification localNotification)
    {
        Area730.Notifications.NotificationBuilder builder = new Area730.Notifications.NotificationBuilder(
            GetNextId(), localNotification.notificationTitle, localNotification.notificationText);
        
        // Seconds until the scheduled time; the builder wants milliseconds, hence the 1000L, which
        // also widens the value to long.
        var delay = localNotification.scheduledTime - DateTimeUtils.GetCurrentTime();
        builder.setDelay(delay * 1000L);
        builder.setSmallIcon("ic_stat_small");
        builder.setLargeIcon("ic_stat_large2");

        Area730.Notifications.AndroidNotifications.scheduleNotification(builder.build());
    }

    int GetNextId()
    {
        // Ids start at 1 and grow by one per call; a stored 7 gives 8, which is saved back before
        // it is returned.
        int nextId = 1;

        if (PlayerPrefs.HasKey(PP_ANDROID_LAST_NOTIFICATION_ID))
        {
            nextId = PlayerPrefs.GetInt(PP_ANDROID_LAST_NOTIFICATION_ID);
            ++nextId;
        }

        PlayerPrefs.SetInt(PP_ANDROID_LAST_NOTIFICATION_ID, nextId);

        return nextId;
    }
}
