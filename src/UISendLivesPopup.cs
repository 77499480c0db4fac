/*
 * Shows the player's Facebook friends as a selectable list and sends lives to the checked ones.
 * Opening subscribes FacebookFriendsReady to the friends-ready event and requests the list. A null
 * or empty result starts a permission check: if friends cannot be used, the handler re-subscribes
 * once; otherwise the no-friends state is shown. Update recomputes whether all or any items are
 * checked, and that drives the select-all flag, the send button and the flag passed to SendLives.
 * _isSubscridedForFb guards the unsubscription in CloseWindow and OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISendLivesPopup : UIPopupWindow {
	public UIFriendsContainer FriendsContainer;
	public GameObject SelectAllFlag;
	public UnityEngine.UI.Button ButtonObject;
	public GameObject NoFriendsLabel;

	bool _isSubscridedForFb = false;
	/// <summary>
	/// Allows at most one re-subscription after a denied permission check per opening; OpenWindow
	/// resets it to zero.
	/// </summary>
	int _permissionRequestsCounter = 0;

	bool _allSelected = true;
	public bool AllSelected {
		get {
			return this._allSelected;
		}
	}

	protected override void CreateWindow () {
		base.CreateWindow ();
		FriendsContainer.Init ();
	}

	public override void OpenWindow () {
		base.OpenWindow ();

		// Subscribing before FacebookGetFriendsList means a reply raised during that call still
		// reaches this popup.
		FacebookActions.OnFacebookFriendsReady += FacebookFriendsReady;
		NoFriendsLabel.SetActive (false);
		ButtonObject.gameObject.SetActive (true);
		this._isSubscridedForFb = true;

		FacebookActions.FacebookGetFriendsList ();

		_permissionRequestsCounter = 0;
	}

	public void Close () {
		this.CloseWindow ();

		var popup = UIMainController.Instance.GetWindow<UIInvitePopup> ("InvitePopup");
		popup.OpenPopup (
			_ => { }
		);
	}

	public override void CloseWindow ()  {
		base.CloseWindow ();

		if (FacebookActions.OnFacebookFriendsReady != null && this._isSubscridedForFb) {
			this._isSubscridedForFb = false;
			FacebookActions.OnFacebookFriendsReady -= FacebookFriendsReady;
		}
	}

	void OnDestroy () {
		if (FacebookActions.OnFacebookFriendsReady != null && this._isSubscridedForFb) {
			this._isSubscridedForFb = false;
			FacebookActions.OnFacebookFriendsReady -= FacebookFriendsReady;
		}
	}

	/// <summary>
	/// A null list and an empty list take the same path: both run the permission check, and only a
	/// non-empty list fills the container.
	/// </summary>
	public void FacebookFriendsReady (List<FacebookActions.FriendInfo> list) {
		if (list == null) {
			FacebookActions.CheckPermissions (
				canUseFriends => {
					if (!canUseFriends) {
						// Only the first denied check in an opening re-subscribes; later denials
						// return without changing anything.
						if (this._permissionRequestsCounter > 0) {
							return;
						}
						this._permissionRequestsCounter++;

						// Removing before adding leaves exactly one copy of the handler on the
						// event, since a C# event accepts the same handler twice.
						FacebookActions.OnFacebookFriendsReady -= FacebookFriendsReady;
						FacebookActions.OnFacebookFriendsReady += FacebookFriendsReady;
						this._isSubscridedForFb = true;
					} else {
						this.NoFriendsAction ();
					}
				}
			);
		} else if (list.Count == 0) {
			FacebookActions.CheckPermissions (
				canUseFriends => {
					if (!canUseFriends) {
						if (this._permissionRequestsCounter > 0) {
							return;
						}
						this._permissionRequestsCounter++;

						FacebookActions.OnFacebookFriendsReady -= FacebookFriendsReady;
						FacebookActions.OnFacebookFriendsReady += FacebookFriendsReady;
						this._isSubscridedForFb = true;
					} else {
						this.NoFriendsAction ();
					}
				}
			);
		} else {
			this.FriendsContainer.UpdateContainer (list);
		}
	}

	public void SendLives () {
		List<string> lst = new List<string> ();
		FriendsContainer.Foreach (x => {
			if (x.Active) {
				lst.Add (x.Origin.UserInfo.Id);
			}
		});
		// _allSelected comes from the last Update, so it is true when every item is checked, and
		// also when the container holds no items.
		SimpleMonoSingleton<MessagesManager>.Instance.SendLives (lst, this._allSelected, this.CloseWindow);
	}

	public void CheckAll () {
		foreach (var i in FriendsContainer.GetAllItems ()) {
			// Each item is set to the opposite of the all-selected state: if all are checked, all
			// are cleared; otherwise all become checked.
			i.Value.Check (!this._allSelected);
		}
	}

	/// <summary>
	/// Example: items checked, unchecked, checked give all false and any true, so the flag hides
	/// and the button stays usable; with no items, all stays true and any false.
	/// </summary>
	public void Update () {
		bool all = true;
		bool any = false;
		foreach (var i in FriendsContainer.GetAllItems ()) {
			if (i.Value.Active) {
				any = true;
			} else if (all) {
				all = false;
			}
		}
		this.SelectAllFlag.SetActive (all);
		this._allSelected = all;

		ButtonObject.interactable = any;
	}

	void NoFriendsAction()
    {
		this.NoFriendsLabel.SetActive(true);
		this.ButtonObject.gameObject.SetActive(false);
		this.SelectAllFlag.SetActive(false);
	}
}
