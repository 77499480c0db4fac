/// <summary>
/// Holds a friend's Facebook info together with a key and a localization name.
/// </summary>
public class Friend
{
    public FacebookActions.FriendInfo UserInfo;

    public string Key { get; set; }
    public string LocalizationName { get; set; }
}
