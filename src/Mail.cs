using System.Collections.Generic;

/// <summary>
/// A mail from the mail table: the popup that shows it, its icon and picture, its text keys in the
/// "Mails" sheet, and the rewards it gives when claimed.
/// </summary>
public class Mail
{
    public string Id;
    /// <summary>
    /// Prefab under Resources/MailWindows, and the name of its window.
    /// </summary>
    public string PrefabName;
    /// <summary>
    /// Sprite of the notification icon in the uibundle bundle.
    /// </summary>
    public string IconName;
    /// <summary>
    /// Picture in the popup, MailSprites/&lt;name&gt;.png in commonresources.
    /// </summary>
    public string UISpriteName;
    public string TitleTextKey;
    /// <summary>
    /// The body lines use the keys "&lt;MailTextKey&gt;.0", ".1" and so on.
    /// </summary>
    public string MailTextKey;
    public string ButtonTextKey;
    public List<MailRewardBase> Rewards = new List<MailRewardBase>();

    public void ReceiveAllRewards()
    {
        Rewards.ForEach(x => x.ReceiveReward());
    }
}
