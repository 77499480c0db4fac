/*
 * Shows the player's invitable friends as a checkable list and sends invites for the checked ones.
 * Opening the window subscribes FacebookFriendsReady to
 * FacebookActions.OnFacebookInvitableFriendsReady and then requests the list. The handler either
 * fills FriendsContainer or, when it gets a null or empty list, checks permissions and may fall
 * back to the no-friends state. Update keeps the select-all flag and the invite button in step
 * with the checked items. In reward mode, each change of selection recomputes the reward icons
 * from the number of checked friends. OpenPopUpWithRewardSet is the way into reward mode, because
 * it sets _type and _showRewardBombs before the window opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.UI;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIInviteFriendsPopUp : UIPopupWindow
{
    public UIFriendsContainer FriendsContainer;
    public GameObject SelectAllFlag;
    public Button ButtonObject;
    public GameObject NoFriendsLabel;
    public GameObject LoadingLabel;
    public GameObject topPanel;

    public GameObject rewardBombs;
    public GameObject inviteBRewardText;
    public GameObject[] bombRewards;
    /// <summary>
    /// Written by Update: true when every list item is checked, and also when the list is empty.
    /// CheckAll reads it to decide whether to check or uncheck every item.
    /// </summary>
    bool AllSelected = true;
    /// <summary>
    /// True while FacebookFriendsReady is on the event, so CloseWindow and OnDestroy remove it at
    /// most once.
    /// </summary>
    bool _isSubscridedForFb = false;
    bool _showRewardBombs = false;
    /// <summary>
    /// Reset on each OpenWindow, which allows one resubscription per opening after a permission
    /// check fails.
    /// </summary>
    int _permissionRequestsCounter = 0;
    /// <summary>
    /// Set by SetRewardForInviting and handed to WaitForReward when invites are sent.
    /// </summary>
    private RewardsList _rewardList;
    private InvitationType _type;

    protected override void CreateWindow()
    {
        base.CreateWindow();

        FriendsContainer.Init();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        _permissionRequestsCounter = 0;

        NoFriendsLabel.SetActive(false);
        ButtonObject.gameObject.SetActive(true);
        topPanel.SetActive(false);
        LoadingLabel.SetActive(true);
        // The handler is subscribed before the request, so a reply raised during
        // FacebookGetInvitableFriends still reaches it.
        FacebookActions.OnFacebookInvitableFriendsReady += FacebookFriendsReady;
        _isSubscridedForFb = true;

        FacebookActions.FacebookGetInvitableFriends();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        if (FacebookActions.OnFacebookInvitableFriendsReady != null && _isSubscridedForFb) {
            _isSubscridedForFb = false;
            FacebookActions.OnFacebookInvitableFriendsReady -= FacebookFriendsReady;
        }
    }

    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        switch (args.eventType) {

            case UIEventType.SelectFriend:
                if (_showRewardBombs) {
                    SetRewardForInviting();
                }
                break;

        }
    }

    public void Close()
    {
        CloseWindow();
    }

    void OnDestroy()
    {
        if (FacebookActions.OnFacebookInvitableFriendsReady != null && _isSubscridedForFb) {
            _isSubscridedForFb = false;
            FacebookActions.OnFacebookInvitableFriendsReady -= FacebookFriendsReady;
        }
    }

    public void FacebookFriendsReady(List<FacebookActions.FriendInfo> list)
    {
        if (list == null) {
            // A null list takes the same permission path as an empty one. Without friends
            // permission, the handler is removed and re-added once, leaving a single subscription,
            // and the loading label stays up. With permission, the empty state is shown.
            FacebookActions.CheckPermissions(canUseFriends => {
                if (!canUseFriends) {
                    if (_permissionRequestsCounter > 0) {
                        return;
                    }
                    _permissionRequestsCounter++;
                    FacebookActions.OnFacebookInvitableFriendsReady -= FacebookFriendsReady;
                    FacebookActions.OnFacebookInvitableFriendsReady += FacebookFriendsReady;
                    _isSubscridedForFb = true;
                } else {
                    NoFriendsAction();
                }
            });
            return;
        }

        if (list.Count == 0) {
            FacebookActions.CheckPermissions(canUseFriends => {
                if (!canUseFriends) {
                    if (_permissionRequestsCounter > 0) {
                        return;
                    }
                    _permissionRequestsCounter++;
                    FacebookActions.OnFacebookInvitableFriendsReady -= FacebookFriendsReady;
                    FacebookActions.OnFacebookInvitableFriendsReady += FacebookFriendsReady;
                    _isSubscridedForFb = true;
                } else {
                    NoFriendsAction();
                }
            });
        } else {
            LoadingLabel.SetActive(false);
            FriendsContainer.UpdateContainer(list);
            topPanel.SetActive(true);

            if(_showRewardBombs) {
                SetRewardForInviting();
            }
        }
    }

	public void InviteFriends()
	{
		List<string> lst = new List<string>();
        FriendsContainer.Foreach(friend =>
        {
            if (friend.Active) {
                lst.Add(friend.Origin.UserInfo.Id);
            }
        });

		if(_type == InvitationType.Reward) {
			// we have a reward for invitation, now wait for invite result
			GameController.Instance.Invitation.WaitForReward(_rewardList);
		}

		// CloseWindow runs before the invite call, so the friends handler is already unsubscribed
		// when the invite starts.
		CloseWindow();

		FacebookActions.InviteFriends(lst.ToArray(), _type);
	}

	public void CheckAll()
	{
		// Example: with 3 friends and 2 checked, Update has set AllSelected false, so each item
		// gets Check(true). With all 3 checked, each item gets Check(false).
		foreach (var kvp in FriendsContainer.GetAllItems()) {
            kvp.Value.Check(!AllSelected);
		}
		
		if(_showRewardBombs) {
			SetRewardForInviting();
		}
	}


	void NoFriendsAction()
	{
		LoadingLabel.SetActive(false);
		NoFriendsLabel.SetActive(true);
		ButtonObject.gameObject.SetActive(false);
        SelectAllFlag.SetActive(false);
	}
	public void Update()
	{
        // AvailableForSelect ends true only if no item is inactive, and SomeSelected is true if
        // any item is active. With nothing checked, the invite button is therefore not
        // interactable.
        bool AvailableForSelect = true;
        bool SomeSelected = false;
        foreach (var kvp in FriendsContainer.GetAllItems())
		{
            if (kvp.Value.Active) {
                SomeSelected = true;
            } else if (AvailableForSelect) {
                AvailableForSelect = false;
            }
		}
        SelectAllFlag.SetActive(AvailableForSelect);
        AllSelected = AvailableForSelect;
        ButtonObject.interactable = SomeSelected;
	}

	public void OpenPopUpWithRewardSet(InvitationType type = InvitationType.MainScene)
	{
		bool rewardAvailable = GameController.Instance.Invitation.IsInvitationRewardsAvailable();
		// Available rewards override the requested type, so a caller passing MainScene still gets
		// Reward.
		_type = rewardAvailable ? InvitationType.Reward : type;

		rewardBombs.SetActive(rewardAvailable);
		inviteBRewardText.SetActive(rewardAvailable);
		_showRewardBombs = rewardAvailable;
		// OpenPopup stores the no-op callback and calls OpenWindow, which starts the friends
		// request.
		OpenPopup((x) => { });
	}

	public int CheckedFriendAmount()
	{
        int friendCount = FriendsContainer.GetAllItems().Count(x => x.Value.Active);
        return friendCount;
	}

	public void SetRewardForInviting()
	{
		int friendCount = CheckedFriendAmount();
		// With no friend checked, the reward icons are hidden even in reward mode.
		if(friendCount < 1) {
			rewardBombs.SetActive(false);
			inviteBRewardText.SetActive(false);
			return;
		}

		rewardBombs.SetActive(true);
		inviteBRewardText.SetActive(true);

		_rewardList = GameController.Instance.Invitation.GetRewardList(friendCount);
		// A null list leaves the reward containers shown but leaves the slot texts and visibility
		// unchanged.
		if(_rewardList == null) {
			return;
		}

		// Each slot is matched by its GameObject name against a reward's prefab name. Example:
		// with slots A and B and rewards [B], A is hidden on the mismatch, and B gets its text and
		// is shown. With no rewards, the inner loop never runs and the slots keep their earlier
		// visibility.
		for(int j = 0; j < bombRewards.Length; j++) {
			for(int i = 0; i < _rewardList.Rewards.Count; i++) {
				if(_rewardList.Rewards[i].GetUIPrefabName() == bombRewards[j].name) {
					bombRewards[j].GetComponentInChildren<TextMeshProUGUI>(true).text = _rewardList.Rewards[i].GetUITextForFriendInvitation();
					bombRewards[j].SetActive(true);
					break;
				} else {
					bombRewards[j].SetActive(false);
				}
			}
		}
	}
}
