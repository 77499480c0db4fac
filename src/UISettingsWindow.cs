/*
 * Settings window. On open it mirrors the audio toggles, the Facebook and Google Play sign-in
 * state and the current language. Its button clicks go to AudioManager, FacebookActions,
 * GplayServices, the clipboard and the mail and link helpers. Languages are read from
 * Language.languageFilter when the window is created, and one flag button per language is built
 * into a grid. Picking a language sets CurrentLanguage, switches the language and asks every
 * active ILocalize component to refresh. The Facebook login callback is subscribed on demand and
 * removed on close or destroy only while the user is still logged out.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsWindow : UIBaseWindow, ILocalize
{
    /// <summary>
    /// Localization keys for the Facebook button caption, looked up in the Common table.
    /// </summary>
    private const string LOG_IN_TEXT_KEY = "SettingsWindow.FBLogIn";
    private const string LOG_OUT_TEXT_KEY = "SettingsWindow.FBLogOut";

    [SerializeField]
    private TMP_Text _fbButtonText;

    [SerializeField]
    private TMP_Text _gpButtonText;

    [SerializeField]
    private GameObject _gpButton;

    [SerializeField]
    private Toggle _musicToggle;

    [SerializeField]
    private Toggle _soundToggle;

    [SerializeField]
    private TMP_Text _languageCodeTextElement;

    [SerializeField]
    private UILanguageButton _languageButtonElement;

    [SerializeField]
    private GameObject _languagesGrid;

    [SerializeField]
    private List<UILanguageButton> _languagesList;

    [SerializeField]
    private GameObject _buttonFacebook;

    [SerializeField]
    private GameObject _settingsButtons;

    [SerializeField]
    private GameObject _languageButtons;

    /// <summary>
    /// True while FbLoginCallBack is subscribed to FacebookActions.OnFbLogin; it guards the
    /// unsubscribe in CloseWindow and OnDestroy.
    /// </summary>
    private bool _fbCallBackIsSetted;

    /// <summary>
    /// Language codes captured in CreateWindow; their order sets the cycling order in the
    /// parameterless OnSwitchLanguage.
    /// </summary>
    private string[] _languages;

    private int _currentLanguageIndex;

    /// <summary>
    /// Language code chosen in the picker; an empty value is treated as EN on submit.
    /// </summary>
    [HideInInspector]
    public string CurrentLanguage;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        // Must run before CreateLanguageButtons, which iterates this array.
        this._languages = Language.languageFilter.ToArray();
        this.CreateLanguageButtons();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        // Toggles are refreshed from AudioManager on every open, so changes made elsewhere show
        // up.
        this._musicToggle.isOn = MonoSingleton
            <AudioManager>.Instance.IsMusicOn();
        this._soundToggle.isOn = MonoSingleton
            <AudioManager>.Instance.IsSoundOn();
        this.UpdateLanguageCodeText();
        this.UpdateFacebookButton();
        this.UpdateGpButton();
    }

    public override void CloseWindow()
    {
        // Unsubscribes only while still logged out; after a successful login the handler stays
        // attached.
        if ((this._fbCallBackIsSetted) && 
            !FacebookActions.IsFacebookLoggedIn())
        {
            this._fbCallBackIsSetted = false;
            FacebookActions.OnFbLogin -=
                this.FbLoginCallBack;
        }

        base.CloseWindow();
    }

    public override void TryCloseWindowByEscapeButton()
    {
        this.SwitchWindow(string.Empty);
    }

    /// <summary>
    /// Same cleanup as CloseWindow, for a window destroyed without being closed.
    /// </summary>
    private void OnDestroy()
    {
        if ((this._fbCallBackIsSetted) &&
           !FacebookActions.IsFacebookLoggedIn())
        {
            this._fbCallBackIsSetted = false;
            FacebookActions.OnFbLogin -=
                this.FbLoginCallBack;
        }
    }

    /// <summary>
    /// When logged in, this logs out and resets the caption. When logged out, it subscribes the
    /// callback first. It then opens the FacebookSignIn window if stored progress shows no earlier
    /// Facebook login. Otherwise it logs in directly, with an internet check and no reward type.
    /// </summary>
    public void ClickFbButtonAction()
    {
        if (FacebookActions.IsFacebookLoggedIn())
        {
            FacebookActions.FacebookLogout();
            this._fbButtonText.text = Language.Get(LOG_IN_TEXT_KEY, "Common");
        }
        else
        {
            FacebookActions.OnFbLogin += this.FbLoginCallBack;
            this._fbCallBackIsSetted = true;

            if (!MonoSingleton
            <Assets.Scripts.Core.StorageController>.Instance.Progress.EverLoginToFacebook)
            {
                UIMainController.Instance
                  .GetWindow("FacebookSignIn").OpenWindow();
            }
            else
            {
                FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.None);
            }
        }
    }

    public void ClickGpButtonAction()
    {
        // Does nothing unless the social platform reports an authenticated player; after
        // disconnecting it re-evaluates the button's visibility.
        if (SocialServices.SocialServicesPlatform.IsAuthenticated())
        {
            GplayServices.Disconnect();
            this.UpdateGpButton();
        }
    }

    /// <summary>
    /// On success it shows the Facebook reward popup with zero amounts and an empty close callback,
    /// then changes the caption to log out. A failed login changes nothing.
    /// </summary>
    public void FbLoginCallBack(bool succes)
    {
        if (succes)
        {
            UIRewardWindow rewardWindow = UIMainController.Instance.GetWindow<UIRewardWindow>("RewardReceived");
            rewardWindow.ChangeRewardPopUp(UIRewardType.Facebook, 0, 0);

            rewardWindow.OpenPopup(x =>
            {
            });

            this._fbButtonText.text = Language.Get(LOG_OUT_TEXT_KEY, "Common");
        }
    }

    public void OnSwitchMusic(bool value)
    {
        MonoSingleton<AudioManager>.Instance.SwitchMusic(value, false);
    }

    public void OnSwitchSound(bool value)
    {
        MonoSingleton<AudioManager>.Instance.SwitchSound(value, false);
    }

    public void OnLanguageButtonClick()
    {
        
    }

    /// <summary>
    /// Swaps between the language picker and the main settings buttons, so one group is active and
    /// the other hidden.
    /// </summary>
    public void EnableButtonLanguage(bool enable)
    {
        this._languageButtons.SetActive(enable);
        this._settingsButtons.SetActive(!enable);
    }

    /// <summary>
    /// Looks up CurrentLanguage in _languages. On a match it switches Language and notifies every
    /// ILocalize component, this window included. A code missing from the list leaves the index at
    /// -1 and changes nothing.
    /// </summary>
    public void OnButtonChangeLanguageSubmit()
    {
        if (string.Equals(CurrentLanguage, string.Empty))
        {
            this.CurrentLanguage = "EN";
        }

        this._currentLanguageIndex = -1;

        for (var i = 0; i < this._languages.Length; i++)
        {
            if (this.CurrentLanguage.Equals(this._languages[i]))
            {
                this._currentLanguageIndex = i;

                Language.SwitchLanguage(
                    this._languages[this._currentLanguageIndex]);

                // FindObjectsOfType returns only active objects, so inactive windows are not
                // notified here.
                var allMonobehs =
                    UnityEngine.Object.FindObjectsOfType<UnityEngine.Component>();

                foreach (var localizeOwner in allMonobehs)
                {
                    if (localizeOwner is ILocalize)
                    {
                        (localizeOwner as ILocalize).OnLanguageSwitch();
                    }
                }
                break;
            }
        }
    }

    public void CreateLanguageButtons()
    {
        this._languagesList.Clear();
        for (var i = 0; i < this._languages.Length; i++)
        {
            // Each button is a clone of the template element. It is named after its language code
            // and given a back-reference to this window for its click.
            var btn = Instantiate(this._languageButtonElement);
            btn.transform.SetParent(this._languagesGrid.transform);
            btn.gameObject.name = this._languages[i];
            btn.SettingsWindow = this;
            // The flag sprite is loaded from the commonresources bundle as icon_ plus the code, a
            // png under LanguageIcons.
            btn.FlagImage.sprite =
                MonoSingleton<AssetBundlesLoader>.Instance
                .GetResourceAsset<Sprite>(
                    "commonresources",
                    "LanguageIcons",
                    "icon_" + this._languages[i],
                    "png");
            btn.TextAct.text = this._languages[i];
            btn.TextNonAct.text = this._languages[i];
            btn.TextAct.gameObject.SetActive(false);
            // TextAct marks the current language; the other buttons keep it hidden.
            if (Language.CurrentLanguage().ToString()
                == this._languages[i])
            {
                btn.TextAct.gameObject.SetActive(true);
            }

            btn.AddListener();

            this._languagesList.Add(btn);
        }
    }

    /// <summary>
    /// Cycles to the next language in _languages and wraps from the last to the first. With codes
    /// EN, DE, FR and FR current, index 2 becomes 0 and EN is selected. A current language missing
    /// from the list does nothing.
    /// </summary>
    public void OnSwitchLanguage()
    {
        var currentLanguage = Language.CurrentLanguage().ToString();
        this._currentLanguageIndex = -1;

        for (var i = 0; i < this._languages.Length; i++)
        {
            if (currentLanguage.Equals(this._languages[i]))
            {
                this._currentLanguageIndex =
                    (i == this._languages.Length - 1) ? 0 : i + 1;

                Language.SwitchLanguage(
                    this._languages[this._currentLanguageIndex]);

                var allMonobehs =
                    UnityEngine.Object.FindObjectsOfType<UnityEngine.Component>();

                foreach (var localizeOwner in allMonobehs)
                {
                    if (localizeOwner is ILocalize)
                    {
                        (localizeOwner as ILocalize).OnLanguageSwitch();
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Picker handler. Choosing the code already held in CurrentLanguage only closes the picker.
    /// Otherwise it hides every active-text marker, stores and submits the code, then closes the
    /// picker.
    /// </summary>
    public void OnSwitchLanguage(string currentLanguage)
    {
        if (CurrentLanguage == currentLanguage)
        {
            this.EnableButtonLanguage(false);
            return;
        }

        for(int i = 0; i < this._languagesList.Count; i++)
        {
            this._languagesList[i].TextAct.gameObject.SetActive(false);
        }

        this.CurrentLanguage = currentLanguage;
       
        OnButtonChangeLanguageSubmit();
        this.EnableButtonLanguage(false);
    }

    /// <summary>
    /// Hides every button's active-text marker; a null list is tolerated.
    /// </summary>
    public void DisableLanguageText()
    {
        if (this._languagesList == null)
        {
            return;
        }

        for (int i = 0; i < this._languagesList.Count; i++)
        {
            this._languagesList[i].TextAct.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ILocalize callback that refreshes the texts depending on the current language.
    /// </summary>
    public void OnLanguageSwitch()
    {
        this.UpdateLanguageCodeText();
        this.UpdateFacebookButton();
        this.UpdateGpButton();
    }

    public void OnChangeNameButtonClick()
    {
        // Prompt text, a 15-character limit and the stored name as the initial value; the result
        // comes back through OnNameChanged.
        var parameters = new UserInputPopupParameters
        {
            Text = Language.Get("SettingsWindow.ChangeName", "Common"),
            CharacterLimit = 15,
            InitialValue = MonoSingleton<GameController>.Instance.GetUserInput("name")
        };

        var window = UIMainController.Instance.GetWindow<UIUserInputWindow>("UserInput");
        window.OpenPopup(this.OnNameChanged, parameters);
    }

    public void OnGetFbIdButtonClick()
    {
        // Copies the actual user id to the clipboard, shows the CopyId window and closes it after
        // 2 seconds with a DOTween delayed call.
        UniClipboard.SetText(
            AppUtils.GetActualUserId(false));

        var window = UIMainController.Instance.GetWindow("CopyId");
        window.OpenWindow();
        DOVirtual.DelayedCall(2f, () =>
        {
            window.CloseWindow();
        });
    }

    public void OnReportIssueButtonClick()
    {
        var supportEmailAddress = "support@studio.example";
        // Opens a mail draft whose subject and body come from the Common localization table.
        var supportEmailSubject = Language.Get("SettingsWindow.ReportIssueMail.Subject", "Common");
        var supportEmailBody = Language.Get("SettingsWindow.ReportIssueMail.Body", "Common");

        AppUtils.SendEmail(supportEmailAddress, supportEmailSubject, supportEmailBody);
    }

    public void OnRateUsButtonClick()
    {
        GameReminders.RateUsProcess();
    }

    public void OnVisitFacebookButtonClick()
    {
        // All social and legal links open through AppUtils.OpenLinkInNewTab; only this one passes
        // true as the second argument.
        AppUtils.OpenLinkInNewTab(@"https://www.facebook.com/ExampleGamePage/", true);
    }

    public void OnVisitYoutubeButtonClick()
    {
        AppUtils.OpenLinkInNewTab(@"https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/", false);
    }

    public void OnVisitInstagramButtonClick()
    {
        AppUtils.OpenLinkInNewTab(@"https://www.instagram.com/example_game_page/", false);
    }

    public void OnVisitTwitterButtonClick()
    {
        AppUtils.OpenLinkInNewTab(@"https://twitter.com/ExampleGamePage/", false);
    }

    public void OnPrivacyPolicyLinkClick()
    {
        AppUtils.OpenLinkInNewTab(@"http://studio.example/privacy", false);
    }

    public void OnTermsLinkClick()
    {
        AppUtils.OpenLinkInNewTab(@"http://studio.example/terms", false);
    }

    private void UpdateFacebookButton()
    {
        if (FacebookActions.IsFacebookLoggedIn())
        {
            this._fbButtonText.text = Language.Get(LOG_OUT_TEXT_KEY, "Common");
        }
        else
        {
            this._fbButtonText.text = Language.Get(LOG_IN_TEXT_KEY, "Common");
        }
    }

    private void UpdateGpButton()
    {
        // Visible only on Android and only while the social platform reports an authenticated
        // player.
        this._gpButton.SetActive(Application.platform == RuntimePlatform.Android && SocialServices.SocialServicesPlatform.IsAuthenticated());
    }

    private void UpdateLanguageCodeText()
    {
        this._languageCodeTextElement.text = Language.CurrentLanguage().ToString();
    }

    /// <summary>
    /// Saves the name only when the popup was accepted and returned a non-empty string; a cancel or
    /// non-string data is ignored. SaveAll then persists it at once.
    /// </summary>
    private void OnNameChanged(PopupCallbackParameters obj)
    {
        var name = obj.CustomData as string;
        if (obj.CallbackType == PopupCallbackType.Accepted && 
            !string.IsNullOrEmpty(name))
        {
            MonoSingleton<GameController>.Instance.SetUserInput("name", name);
            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.SaveAll(false);
        }
    }
}
