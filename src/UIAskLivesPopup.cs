using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick social-network friends to ask for lives; the asks go out through
/// MessagesManager.AskLives. Shows a no-friends state when the friends list comes back empty.
/// </summary>
public class UIAskLivesPopup : UIPopupWindow {
	public UIFriendsContainer FriendsContainer;
	public GameObject SelectAllFlag;
	public UnityEngine.UI.Button ButtonObject;
	public GameObject NoFriendsLabel;

	bool _isSubscribedForFb = false;

	bool _allSelected = true;

	protected override void CreateWindow () {
		base.CreateWindow ();
		FriendsContainer.Init ();
	}

	public override void OpenWindow () {
		base.OpenWindow ();

		// Subscribed before the list is requested, so a reply raised during the request is not
		// missed.
		FacebookActions.OnFacebookFriendsReady += FacebookFriendsReady;
		NoFriendsLabel.SetActive (false);
		this._isSubscribedForFb = true;

		FacebookActions.FacebookGetFriendsList ();
	}

	public override void CloseWindow () {
		base.CloseWindow ();
		Unsubscribe ();
	}

	void OnDestroy () {
		Unsubscribe ();
	}

	public void FacebookFriendsReady (List<FacebookActions.FriendInfo> list) {
		if (list == null || list.Count == 0) {
			NoFriendsAction ();
		} else {
			this.FriendsContainer.UpdateContainer (list);
		}
	}

	public void AskLives () {
		List<string> lst = new List<string> ();
		FriendsContainer.Foreach (x => {
			if (x.Active) {
				lst.Add (x.Origin.UserInfo.Id);
			}
		});
		SimpleMonoSingleton<MessagesManager>.Instance.AskLives (lst, this._allSelected, this.CloseWindow);
	}

	/// <summary>
	/// Unchecks every friend when all are checked, otherwise checks them all.
	/// </summary>
	public void CheckAll () {
		foreach (var i in FriendsContainer.GetAllItems ()) {
			i.Value.Check (!this._allSelected);
		}
	}

	public void Update () {
		bool all = true;
		bool any = false;
		foreach (var i in FriendsContainer.GetAllItems ()) {
			if (i.Value.Active) {
				any = true;
			} else {
				all = false;
			}
		}
		this.SelectAllFlag.SetActive (all);
		this._allSelected = all;

		ButtonObject.interactable = any;
	}

	void Unsubscribe () {
		// The flag keeps the handler from being removed twice when both CloseWindow and OnDestroy
		// run.
		if (this._isSubscribedForFb) {
			this._isSubscribedForFb = false;
			FacebookActions.OnFacebookFriendsReady -= FacebookFriendsReady;
		}
	}

	void NoFriendsAction () {
		this.NoFriendsLabel.SetActive (true);
		this.ButtonObject.gameObject.SetActive (false);
		this.SelectAllFlag.SetActive (false);
	}
}
