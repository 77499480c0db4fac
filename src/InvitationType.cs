/// <summary>
/// Where an invite-friends flow started; Reward marks invitations that earn a reward.
/// </summary>
public enum InvitationType
{
    MainScene,
    Reward,
    ReminderBetweenLevels,
    ReminderLivesPopup
}
