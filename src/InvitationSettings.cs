/*
 * Holds one invitation campaign parsed from server JSON and answers whether it is live and which
 * reward tier a friend count earns. CreateByJson reads the id, optional start and end times,
 * frequency, minimum level and reward tiers. IsAvailable requires the date window, the player's
 * Match3 level and the daily reward cap to pass, checked in that order, and stops at the first
 * failure.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Assets.Scripts.Core;

public class InvitationSettings
{
    private const string DATE_STRING_FORMAT = "yyyy-MM-dd HH:mm";

    /// <summary>
    /// A fixed culture makes the exact-format date parse independent of the device locale.
    /// </summary>
    private static System.Globalization.CultureInfo _enUS = new System.Globalization.CultureInfo("en-US");

    public string Id { get; private set; }

    public int StartTime { get; private set; }

    public int EndTime { get; private set; }

    public int Frequency { get; private set; }

    public int Level { get; private set; }

    public List<InvitationRewardList> Rewards { get; private set; }

    public static InvitationSettings CreateByJson(JSONNode json)
    {
        InvitationSettings settings = new InvitationSettings();
        settings.Id = (string)json["id"];
        DateTime parsedDate;
        // A missing or unparsable value is ignored without error, so that side of the window stays
        // at 0.
        if (json["start"] != null && DateTime.TryParseExact((string)json["start"], DATE_STRING_FORMAT, _enUS, System.Globalization.DateTimeStyles.None, out parsedDate))
        {
            settings.StartTime = DateTimeUtils.DateTimeToUnixTime(parsedDate);
        }
        if (json["end"] != null && DateTime.TryParseExact((string)json["end"], DATE_STRING_FORMAT, _enUS, System.Globalization.DateTimeStyles.None, out parsedDate))
        {
            settings.EndTime = DateTimeUtils.DateTimeToUnixTime(parsedDate);
        }
        settings.Frequency = json["frequency"].AsInt;
        settings.Level = json["level"].AsInt;
        settings.Rewards = new List<InvitationRewardList>();
        // Each tier pairs a users threshold with a RewardsList built from that tier's list array.
        for (int i = 0; i < json["rewards"].Count; i++)
        {
            int users = json["rewards"][i]["users"].AsInt;
            RewardsList rl = new RewardsList(json["rewards"][i]["list"].AsArray, "reward");
            settings.Rewards.Add(new InvitationRewardList(users, rl));
        }

        return settings;
    }

    public bool IsAvailable()
    {
        if (!CheckDate())
        {
            return false;
        }
        if (!CheckLevel())
        {
            return false;
        }
        if (!CheckDailyLimit())
        {
            return false;
        }

        return true;
    }

    public RewardsList GetRewardList(int friendsAmount)
    {
        InvitationRewardList rewardList = null;
        int maxOccurrency = 0;
        foreach (var irl in Rewards)
        {
            // Picks the highest threshold the count reaches; for example, tiers 1, 3 and 5 with 4
            // friends pick 3. A tier of 0 users is never picked, a repeated threshold keeps the
            // first tier, and a count below every tier returns null.
            if (irl.Users > maxOccurrency && friendsAmount >= irl.Users)
            {
                maxOccurrency = irl.Users;
                rewardList = irl;
            }
        }

        return rewardList != null ? rewardList.RewardsList : null;
    }

	private bool CheckDate()
	{
		// A zero start or end means no bound on that side.
		return (StartTime == 0 || StartTime <= DateTimeUtils.GetCurrentTime()) && (EndTime == 0 || EndTime > DateTimeUtils.GetCurrentTime());
	}

	private bool CheckLevel()
	{
		// Passes once the player's level is at least that value.
		return !(StorageController.Instance.Progress.Match3Level < Level);
	}

	private bool CheckDailyLimit()
	{
        if (Frequency == 0)
        {
            return true;
        }
        // This read also clears the stored window when it has expired, so the check itself can
        // change history.
        int actualDayCount = StorageController.Instance.InvitationHistory.GetActualRewardDayCount();
        // For example, a frequency of 2 allows a reward only while fewer than 2 have been stored
        // in the current window.
        return actualDayCount < Frequency;
	}
}
