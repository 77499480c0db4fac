using System.Collections.Generic;

/// <summary>
/// Lets the player pick social-network friends to ask for lives, as UISendLivesPopup picks friends
/// to send them to; the asks go out through MessagesManager.AskLives.
/// </summary>
public class UIAskLivesPopup : UISendLivesPopup {
	public void AskLives () {
		List<string> lst = new List<string> ();
		FriendsContainer.Foreach (x => {
			if (x.Active) {
				lst.Add (x.Origin.UserInfo.Id);
			}
		});
		SimpleMonoSingleton<MessagesManager>.Instance.AskLives (lst, AllSelected, this.CloseWindow);
	}
}
