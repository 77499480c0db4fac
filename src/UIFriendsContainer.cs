/*
 * Rebuilds the friend list from Facebook friend info. Each entry is wrapped in a Friend keyed by
 * its Id, so two entries with the same Id make Add throw.
 */
using System.Collections.Generic;

public class UIFriendsContainer : UIContainerWithPool<UIFriend, Friend>
{
    protected override string GetKey(Friend origin)
    {
        return origin.UserInfo.Id;
    }

    public void UpdateContainer(List<FacebookActions.FriendInfo> list)
    {
        Clear();
        foreach (var fr in list)
        {
            Friend friend=new Friend();
            friend.UserInfo = fr;
            friend.Key = fr.Id;
            Add(friend);
        }
    }
}
