// Stand-in for the Area730 Android local-notifications plugin (namespace Area730.Notifications):
// keeps the scheduled notifications in AndroidNotifications.Scheduled (a test can read it); a
// notification with the id of one already kept replaces it, as Android does; cancelAll empties the list.
// Nothing is shown: there is no device here.
using System.Collections.Generic;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Body { get; internal set; }
        public long DelayMilliseconds { get; internal set; }
    }

    public class NotificationBuilder
    {
        readonly Notification _notification;

        public NotificationBuilder(int id, string title, string body)
        {
            _notification = new Notification { Id = id, Title = title, Body = body };
        }

        public NotificationBuilder setDelay(long delayMilliseconds)
        {
            _notification.DelayMilliseconds = delayMilliseconds;
            return this;
        }

        public NotificationBuilder setSmallIcon(string iconName)
        {
            return this;
        }

        public NotificationBuilder setLargeIcon(string iconName)
        {
            return this;
        }

        public Notification build()
        {
            return new Notification
            {
                Id = _notification.Id,
                Title = _notification.Title,
                Body = _notification.Body,
                DelayMilliseconds = _notification.DelayMilliseconds
            };
        }
    }

    public static class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void scheduleNotification(Notification notification)
        {
            Scheduled.RemoveAll(n => n.Id == notification.Id);
            Scheduled.Add(notification);
        }

        public static void cancelAll()
        {
            Scheduled.Clear();
        }
    }
}
