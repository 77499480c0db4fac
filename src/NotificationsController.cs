/*
 * Builds the game's reminder notifications and hands them to a platform notification system. The
 * constructor picks the system, registers it and clears notifications that are already scheduled.
 * ScheduleAllLocalNotifications then schedules reminders for the next heart, for buildings under
 * repair, for each reward day of absence and for pets waiting to eat. Every reminder carries an
 * absolute time on the DateTimeUtils clock, which the system turns into a delay.
 */
using UnityEngine;
using UnityEngine.Purchasing.Security;
using Assets.Scripts.Quests;

public class NotificationsController
{
    private INotificationSystem _notificationSystem;

    public NotificationsController()
    {
        // Any notifications already scheduled are cleared here, so only what the next
        // ScheduleAllLocalNotifications call adds remains.
        _notificationSystem = GetNotificationSystem();
        if (_notificationSystem != null)
        {
            _notificationSystem.RegisterForNotifications();
            _notificationSystem.CancelAllLocalNotifications();
        }
    }

    public void ScheduleAllLocalNotifications()
    {
        ScheduleHeartsRecoveryNotifications();
        ScheduleBuildingsNotifications();
        ScheduleMissingForNDaysNotifications();
        SchedulePetNotifications();
    }

    /// <summary>
    /// All scheduling passes through here and does nothing when no system was chosen.
    /// </summary>
    public void ScheduleLocalNotification(LocalNotification localNotification)
    {
        if (_notificationSystem != null)
        {
            _notificationSystem.ScheduleLocalNotification(localNotification);
        }
    }

    public void CancelAllLocalNotifications()
    {
        if (_notificationSystem != null)
        {
            _notificationSystem.CancelAllLocalNotifications();
        }
    }

    /// <summary>
    /// Returns the Android system on every platform.
    /// </summary>
    INotificationSystem GetNotificationSystem()
    {
        return new AndroidNotificationSystem();
    }

    private void ScheduleHeartsRecoveryNotifications()
    {
        int recoveryTime;
        // recoveryTime is used directly as the absolute scheduled time; when no heart is pending,
        // no reminder is made.
        if (MonoSingleton<GameController>.Instance.IsWaitingForNextHeart(out recoveryTime))
        {
            ScheduleLocalNotification(new LocalNotification
            {
                notificationTitle = Language.Get("HeartsRecovered.Title", "Notifications"),
                notificationText = Language.Get("HeartsRecovered.Text", "Notifications"),
                scheduledTime = recoveryTime
            });
        }
    }

    private void ScheduleBuildingsNotifications()
    {
        if (!QuestSystem.HasInstance)
            return;

        // Each quest in the Building state with time left gets its own reminder at its end time;
        // quests already finished are skipped.
        foreach (var quest in QuestSystem.Instance.AllQuests.Values)
        {
            if (quest.Status != Quest.State.Building)
                continue;

            var remainingTime = quest.GetRemainingTime();
            if (remainingTime <= 0)
                continue;

            ScheduleLocalNotification(new LocalNotification
            {
                notificationTitle = Language.Get("BuildingRepaired.Title", "Notifications"),
                notificationText = Language.Get("BuildingRepaired.Text", "Notifications"),
                scheduledTime = quest.GetEndTime()
            });
        }
    }

    private void ScheduleMissingForNDaysNotifications()
    {
      int[] rewardDays = ResourceManager.GetGameSettings().rewardDays;
        foreach (var rewardDay in rewardDays)
        {
            ScheduleMissingForNDaysNotification(rewardDay);
        }
    }

    private void ScheduleMissingForNDaysNotification(int rewardDay)
    {
        // 86400 seconds per day, so reward day 3 schedules a reminder 259200 seconds from now.
        var delay = rewardDay * 86400;
        ScheduleLocalNotification(new LocalNotification
        {
            notificationTitle = Language.Get("MissingForNDays.Title", "Notifications"),
            notificationText = Language.Get("MissingForNDays.Text", "Notifications"),
            scheduledTime = DateTimeUtils.GetCurrentTime() + delay
        });
    }

    private void SchedulePetNotifications()
    {
        if (GameController.Instance.MagicBox == null)
            return;

      foreach(var animal in GameController.Instance.MagicBox.GetAllPetAnimals())
        {
            if (animal.CurrentEatState == PetAnimal.EatState.BetweenEating)
            {
                var timer = GameServer.Instance.GetServerTime();
                // Remaining time is measured on the server clock but added to local time: a last
                // meal at 1000, a gap of 600 and a server time of 1300 give a reminder 300 seconds
                // from now.
                var remainingTime = animal.LastEatTime + animal.TimeBetweenEating - timer.value;
                if (remainingTime > 0)
                {
                    ScheduleLocalNotification(new LocalNotification
                    {
                        notificationTitle = Language.Get("FeedPet.Title", "Notifications"),
                        notificationText = Language.Get("FeedPet.Text", "Notifications"),
                        scheduledTime = DateTimeUtils.GetCurrentTime() + remainingTime
                    });
                }
            }

        }



    }

    private void ScheduleTestNotification()
    {
        // Uses the heart reminder texts, scheduled 60 seconds from now.
        int delay = 60;
        ScheduleLocalNotification(new LocalNotification
        {
            notificationTitle = Language.Get("HeartsRecovered.Title", "Notifications"),
            notificationText = Language.Get("HeartsRecovered.Text", "Notifications"),
            scheduledTime = DateTimeUtils.GetCurrentTime() + delay
        });
    }
}
