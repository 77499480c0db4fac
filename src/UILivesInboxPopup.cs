/*
 * Lists incoming life requests and gifts and shows exactly one of four blocks in their place. On
 * opening, it picks the no-friends block first, then the no-Facebook-login block, and otherwise
 * the requests block. In the requests case it hands OnGotRequests to MessagesManager and starts
 * the receiver. The reply either fills RequestsContainer or switches to the lost-connection block.
 * Process answers every request and then accepts gifts, while ItemClicked handles one item at a
 * time. CloseWindow clears the MessagesManager callback, so later replies no longer reach this
 * popup.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.UI;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Each value maps to one serialized block in SwitchBlock.
/// </summary>
public enum InboxBlock
{
    requestsBlock,
    lostConnectionBlock,
    noFriendsBlock,
    noFBConectBlock
}

public class UILivesInboxPopup : UIPopupWindow
{
    public UILivesInboxContainer RequestsContainer;
    public List<RequestInfo> Requests;
    [SerializeField] private GameObject _requestsBlock;
    [SerializeField] private GameObject _lostConnectionBlock;
    [SerializeField] private GameObject _noFriendsBlock;
    [SerializeField] private GameObject _noFBConectBlock;
    [SerializeField] private GameObject _girlImg;

    /// <summary>
    /// Null until the first SwitchBlock, so the first switch has nothing to hide.
    /// </summary>
    private GameObject _currentOpenedBlock;

    protected override void CreateWindow()
    {
        RequestsContainer.Init();

        base.CreateWindow();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        // Friends are checked before login, so a logged-in player with no friends still sees the
        // no-friends block.
        if (!FacebookActions.HaveAnyFriend()) {
            SwitchBlock(InboxBlock.noFriendsBlock);
        } else if (!FacebookActions.IsFacebookLoggedIn()) {
            SwitchBlock(InboxBlock.noFBConectBlock);
        }
        else {
            UnityAction<bool, List<RequestInfo>> requestCallback = OnGotRequests;
            SwitchBlock(InboxBlock.requestsBlock);

            // Plain assignment replaces any earlier handler. It is set before
            // StartMessagesReceiver so that no reply arrives unhandled.
            MessagesManager.Instance.OnRequestsReady = requestCallback;
            MessagesManager.Instance.StartMessagesReceiver();
        }
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        MessagesManager.Instance.OnRequestsReady = null;
    }

    public void Process()
    {
        List<string> askers = new List<string>();
        // Only Request items are collected here; Gift items are handled by AcceptAllGifts.
        RequestsContainer.Foreach(x =>
        {
            if (x.Origin.Type == RequestInfo.RequestType.Request) {
                askers.Add(x.Origin.Sender.Id);
            }
        });

        // Example: two requests and one gift send lives to both askers, and the SendLives callback
        // then accepts the gift and closes. With no requests, gifts are accepted at once.
        if (askers.Count > 0) {
            MessagesManager.Instance.SendLives(askers, true, AcceptAllGiftsAndClose);
            MessagesManager.Instance.CloseRequest(askers);
        } else {
            AcceptAllGifts(false);
        }
    }

	public void InviteFriends()
	{
		CloseWindow();
		FacebookActions.OpenFbInviteFriends(InvitationType.ReminderLivesPopup);
	}

	public void ConnectToFacebook()
	{
        CloseWindow();
        FacebookActions.LoginToFbWithInternetChecking();
    }

	void AcceptAllGifts(bool sentSomething)
	{
        // If nothing was sent and hearts are full, the popup stays open and LivesFullPopup is
        // shown instead.
        if (!sentSomething && GameController.Instance.IsHeartsLimitReached()) {
            UILivesFullPopup window = UIMainController.Instance.GetWindow<UILivesFullPopup>("LivesFullPopup");
            window.OpenPopup((x) => { });
            return;
        }

        RequestsContainer.Foreach(x =>
        {
            // The limit is checked again for each gift, so once hearts are full, the remaining
            // gifts are skipped. For example, if the limit is reached after 2 of 3 gifts, the
            // third is not accepted.
            if (x.Origin.Type == RequestInfo.RequestType.Gift && !GameController.Instance.IsHeartsLimitReached()) {
                MessagesManager.Instance.AcceptGift(new List<string> { x.Origin.Sender.Id });

                GameController.Instance.AddHearts(1);
            }
        });

        CloseWindow();
    }

	void AcceptAllGiftsAndClose()
	{
		AcceptAllGifts(true);
    }

	void CheckForClose()
	{
		// Closes only when no items remain.
		if (RequestsContainer.GetAllItems().Count <= 0) {
			CloseWindow();
		}
    }

	void ItemClicked(UIRequestItem info)
	{
		// A gift is accepted and removed only below the limit; otherwise the item stays and
		// LivesFullPopup opens.
		if (info.Origin.Type == RequestInfo.RequestType.Gift) {
			if (!GameController.Instance.IsHeartsLimitReached()) {
                MessagesManager.Instance.AcceptGift(new List<string> { info.Origin.Sender.Id });

				GameController.Instance.AddHearts(1);
				RequestsContainer.Remove(info);
				CheckForClose();
			} else {
                UILivesFullPopup window = UIMainController.Instance.GetWindow<UILivesFullPopup>("LivesFullPopup");
                window.OpenPopup((x) => { });
            }
		} else {
			// A request item is removed at once, but the close check runs only when SendLives
			// calls back.
			MessagesManager.Instance.SendLives(new List<string> { info.Origin.Sender.Id }, true, CheckForClose);
			MessagesManager.Instance.CloseRequest(new List<string> { info.Origin.Sender.Id });
			RequestsContainer.Remove(info);
		}
	}

	void OnGotRequests(bool error, List<RequestInfo> requests)
	{
		if (error) {
			RequestsContainer.ClearContainer();
            SwitchBlock(InboxBlock.lostConnectionBlock);
        } else {
			Requests = requests; 
			// Each request gets ItemClicked as its click handler before the container builds items
			// from the list.
			Requests.ForEach(x => x.OnItemClick = ItemClicked);
			RequestsContainer.UpdateContainer(Requests);
		}
	}

    private void SwitchBlock(InboxBlock block)
    {
        if (_currentOpenedBlock != null) {
            _currentOpenedBlock.SetActive(false);
        }

        switch (block) {
            case InboxBlock.requestsBlock:
                _currentOpenedBlock = _requestsBlock;
                _currentOpenedBlock.SetActive(true);
                // The image is hidden for the requests and lost-connection blocks and shown for
                // the two blocks that replace the list.
                _girlImg.SetActive(false);

                break;
            case InboxBlock.lostConnectionBlock:
                _currentOpenedBlock = _lostConnectionBlock;
                _currentOpenedBlock.SetActive(true);
                _girlImg.SetActive(false);

                break;
            case InboxBlock.noFriendsBlock:
                _currentOpenedBlock = _noFriendsBlock;
                _currentOpenedBlock.SetActive(true);
                _girlImg.SetActive(true);

                break;
            case InboxBlock.noFBConectBlock:
                _currentOpenedBlock = _noFBConectBlock;
                _currentOpenedBlock.SetActive(true);
                _girlImg.SetActive(true);

                break;
            default:
                break;
        }
    }
}
