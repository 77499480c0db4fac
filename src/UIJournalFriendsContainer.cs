/*
 * Syncs friend items with the journal by Id. It adds missing entries and refreshes each entry's
 * image, but never removes items.
 */
using System.Collections.Generic;

public class UIJournalFriendsContainer : UIContainerWithPool<UIJournalFriend, JournalFriend>
{
	protected override string GetKey(JournalFriend origin)
	{
		return origin.Id;
	}

	public void UpdateContainer()
	{
		IEnumerable<JournalFriend> all = GameController.Instance.Journal.GetAllJournalFriends();
		foreach (JournalFriend jf in all)
		{
			if (!Contains(jf))
			{
				Add(jf);
			}
			GetByOrigin(jf).UpdateImage();
		}
	}
}
