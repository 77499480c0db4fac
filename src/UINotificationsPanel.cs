/*
 * Side panel that keeps one mail notification per mail id in step with the game controller, next
 * to the hearts, sale and challenge elements. Mail elements are added when progress loads or mail
 * arrives: all mail ids are rescanned and any missing elements are created. When mail is removed,
 * its element is removed by id. Subscriptions made in Start are undone in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UINotificationsPanel : MonoBehaviour
{
    public UIAdvancedLayoutGroup advancedLayoutGroup;

    public UIHeartsNotificationElement heartsNotificationElement;

    public UISaleNotificationContainer saleNotificationContainer;

    public UIChallengeNotificationElement challengesNotificationElement;

    public UIMailNotificationElement notificationTemplate;

    private float _timer;
    /// <summary>
    /// Maps each mail id to its instantiated element; checking the keys prevents duplicate elements
    /// when the id list is rescanned.
    /// </summary>
    private Dictionary<string, UIMailNotificationElement> _list = new Dictionary<string, UIMailNotificationElement>();

    void Start()
    {
        MonoSingleton<GameController>.Instance.ProgressLoaded += OnProgressLoaded;
        MonoSingleton<GameController>.Instance.MailAdded += OnMailAdded;
        MonoSingleton<GameController>.Instance.MailRemoved += OnMailRemoved;
        UpdateMailNotifications();

        FacebookActions.OnFbLogout += ObnFBLogout;
        // The server auto checker is enabled from here each time the panel starts.
        GameServer.Instance.EnableAutoChecker(20);
    }

    void OnDestroy()
    {
        // The game controller may already be gone when this panel is destroyed, so unsubscribing
        // is guarded by HasInstance.
        if(MonoSingleton<GameController>.HasInstance)
        {
            MonoSingleton<GameController>.Instance.ProgressLoaded -= OnProgressLoaded;
            MonoSingleton<GameController>.Instance.MailAdded -= OnMailAdded;
            MonoSingleton<GameController>.Instance.MailRemoved -= OnMailRemoved;
        }
        
        FacebookActions.OnFbLogout -= ObnFBLogout;
    }

    public void PlayElementAnimation(bool show)
    {
        UITweenElementAnimation component = GetComponent<UITweenElementAnimation>();
        component.PlayAnimation(show ? "show" : "hide");
    }

    public void UpdateHeartsNotifications(int count)
    {
        heartsNotificationElement.UpdateElement(count);
    }

    public UIMailNotificationElement GetFirstMailNotification()
    {
        // First follows the dictionary's enumeration order, which is not guaranteed to be
        // insertion order; an empty list gives null.
        return _list.Count > 0 ? _list.First().Value : null;
    }

    private void ObnFBLogout()
    {
        heartsNotificationElement.HideElement();
    }

    public void SetEnableChallengeElement(bool isEnable)
    {
        challengesNotificationElement.gameObject.SetActive(isEnable);
    }

    private void UpdateMailNotifications()
    {
        // Before progress loads there are no mail ids to read, so the sync waits and runs again on
        // the ProgressLoaded event.
        if (!MonoSingleton<GameController>.HasInstance || !MonoSingleton<GameController>.Instance.IsProgressLoaded())
        {
            return;
        }

        List<string> mailIds = MonoSingleton<GameController>.Instance.GetMailIds();
        
        foreach(string id in mailIds)
        {
            // Only missing ids are added here; ids that leave the list are removed by
            // OnMailRemoved instead.
            if(!_list.ContainsKey(id))
            {
                AddMailNotificationElement(id);
            }
        }
    }

    private void AddMailNotificationElement(string id)
    {
        UIMailNotificationElement element = Instantiate(notificationTemplate.gameObject).GetComponent<UIMailNotificationElement>();
        Mail mail = MonoSingleton<GameController>.Instance.MailSystem.GetMailById(id);
        element.SetMail(mail);
        _list.Add(id, element);
        element.transform.SetParent(advancedLayoutGroup.transform, false);
        // The layout is rebuilt after each addition so the new element is placed at once.
        advancedLayoutGroup.RebuildLayout();
    }

    private void RemoveNotificationElement(string id)
    {
        if (_list.ContainsKey(id))
        {
            UIMailNotificationElement element = _list[id];
            Destroy(element.gameObject);
            _list.Remove(id);
        }
    }

    private void OnProgressLoaded(GameEventArgs args)
    {
        UpdateMailNotifications();
    }

    private void OnMailAdded(MailEventArgs args)
    {
        UpdateMailNotifications();
    }

    private void OnMailRemoved(MailEventArgs args)
    {
        RemoveNotificationElement(args.MailId);
    }

    protected void Update()
    {
        _timer += Time.deltaTime;
        if (_timer > 10)
        {
            _timer = 0;
        }
    }
}
