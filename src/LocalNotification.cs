/*
 * Plain notification data; scheduledTime is an absolute time on the DateTimeUtils.GetCurrentTime
 * clock.
 */
using UnityEngine;

public class LocalNotification
{
    public string notificationTitle;
    public string notificationText;
    public int scheduledTime;
}
