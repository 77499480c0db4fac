/*
 * Persistent singleton that takes the player from the start screen through server login and
 * initial bundle loading into the garden, and that switches scenes behind the loading screen.
 * StartGame hides the start buttons and begins login; StartLoading then runs once, either from the
 * login callback or from Update after 7 seconds, and calls Server.EnterGame. Load sets
 * _loadingQueue so that further loads are ignored until the loading screen has fully opened and
 * the scene load begins.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoSingleton<SceneLoader>
{
	private bool _loadingQueue;

	private bool _waitingForLogin;

	private float _loginStartTime;

	/// <summary>
	/// Default name before any Load; the first Load overwrites it with CurrentSceneName, which
	/// starts empty.
	/// </summary>
	public string LastSceneName = "GameStart";

	public string CurrentSceneName = string.Empty;

	private readonly InitialBundlesLoader _initialBundlesLoader = new InitialBundlesLoader();

	public GameObject ResetButton
	{
		// Each of these properties looks up the StartScreen window on every access and fails if it
		// is gone; HideButtons checks IsOnStartScreen first.
		get {
			return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").ResetButton; }
	}

	public GameObject CheatButton
	{
		get {
			return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").CheatButton; }
	}

	public GameObject StartButton
	{
		get {
			return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").StartButton; }
	}

    public GameObject FacebookButton
	{
		get {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").FacebookButton; }
	}

    public GameObject CoinsButton
    {
        get
        {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").CoinsButton;
        }
    }

	public GameObject GameName
	{
		get {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen").GameName; }
	}

	public bool IsOnStartScreen
	{
		get {
            return UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen") != null; }
	}

	protected override void Init() {
		SceneManager.activeSceneChanged += SceneManagerOnActiveSceneChanged;
        // Keeps this loader and its event subscriptions alive across scene loads.
        DontDestroyOnLoad(this);

		FacebookActions.InitFbSdk();
		// Hides the FB button on a successful login until StartLoading removes this handler.
		FacebookActions.OnFbLogin += FbAlreadyLoginCallBack;
	}

	private void Update() {
		// Fallback for a slow login callback: a login started at Time.time 10 triggers
		// StartLoading after 17, but not while the save resolver window is visible.
		if(_waitingForLogin && Time.time > _loginStartTime + 7f && !IsResolvePopupActive()) {
			StartLoading();
		}
	}

	private void SceneManagerOnActiveSceneChanged(Scene arg0, Scene scene) {
		WebGLUtils.AppFocus();
		// The loading screen is closed for any scene except GardenScene, where it is left open
		// here.
		if(!"GardenScene".Equals(scene.name)) {
			UIMainController.Instance.GetWindow("SceneLoadingScreen").CloseWindow();
		}
	}

	public void LoadGarden() {
		Load("GardenScene");
	}

	public void TryStartMatch3() {
		UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
		if(gameWindow != null) {
			gameWindow.ShowHUD();
		}

		// With hearts, progress is saved and the screen is faded before Match3Scene loads; with
		// none, the more-lives popup is shown instead.
		if(MonoSingleton<GameController>.Instance.GetHearts() > 0) {
			MonoSingleton<StorageController>.Instance.SaveAll(false);

			if(FadeManager.Instance != null) {
				FadeManager.Instance.Fade(true, 0.6f);
			}

			Load("Match3Scene");
		} else {
			var popup = UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
			popup.OpenPopup(result => {
				// On Accepted, and only if GameUI still exists, the whole check repeats, so hearts
				// are tested again.
				if(UIMainController.Instance.HasWindow("GameUI") && result.CallbackType == PopupCallbackType.Accepted) {
					TryStartMatch3();
				}
			});
		}
	}

	private void Load(string name) {
		// A load already waiting on the loading screen wins; later calls are dropped, not queued.
		if(_loadingQueue) {
			return;
		}

		_loadingQueue = true;
		LastSceneName = CurrentSceneName;
		CurrentSceneName = name;

        if (LastSceneName == "Match3Scene")
        {
            MonoSingleton<StorageController>.Instance.WaitForReapply = true;
        }

        if ( UIMainController.HasInstance())
        {
            var sceneLoadingScreen = UIMainController.Instance.GetWindow("SceneLoadingScreen");
            if ( sceneLoadingScreen != null )
            {
                sceneLoadingScreen.OpenWindow();

                // The scene loads only after the loading screen reports it is completely open, so
                // the switch happens behind it.
                StartCoroutine( LoadAfterAnimation( name, delegate 
                    { 
                        return !sceneLoadingScreen.IsWindowCompletelyOpen();
                    })
                    );
                return;
            }
        }
		// Without the UI controller or the loading screen, the flag is cleared and the scene loads
		// at once.
		_loadingQueue = false;
		SceneManager.LoadScene(name);
	}

	public void StartFacebook() {
		if(ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.LogWarning("Play FB button pressed");
		}

		// The callback ignores its success flag; StartGame(true) checks IsFacebookLoggedIn itself.
		FacebookActions.OnFbLogin += FbLoginCallBack;
		FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.None);
	}

	public void StartGame() {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
			Debug.LogWarning("Play button pressed");
		}
		
		StartGame(false);
	}

	private void FbLoginCallBack(bool succes) {
		StartGame(true);
	}

	private void FBLoginCallbackWebGL(bool succes) {
		StartGame(false);
	}

	private void StartGame(bool fbLoginRequired) {
		// A failed FB login only logs: the buttons stay visible and no server login starts.
		if(fbLoginRequired && !FacebookActions.IsFacebookLoggedIn()) {
			Debug.Log("Problem with FB Login");
			return;
		}

		HideButtons();

		_waitingForLogin = true;
		_loginStartTime = Time.time;
		// TryLogin's callback and the Update fallback both call StartLoading; its guard lets only
		// the first one proceed.
		GameServer.Instance.TryLogin(StartLoading);
	}

	private void StartLoading() {
		if(!_waitingForLogin) {
			return;
		}

		// Cleared before anything else so that a second caller returns at the guard.
		_waitingForLogin = false;
		ShowLoadingScreen();

		// The FB login handlers are dropped here, after which login results no longer reach this
		// loader.
		FacebookActions.OnFbLogin -= FbAlreadyLoginCallBack;
		FacebookActions.OnFbLogin -= FbLoginCallBack;
		FacebookActions.OnFbLogin -= FBLoginCallbackWebGL;

		if(FacebookActions.IsFacebookLoggedIn()) {
			FacebookActions.FacebookGetFriendsList();
			FacebookActions.FBCheckInvitee();
		}

		MonoSingleton<Server>.Instance.EnterGame();
	}

	private void ContinueStartGame() {
		LoadGarden();
	}

	private bool IsResolvePopupActive() {
        return UIMainController.Instance.GetWindow("SavesResolverWindow").IsWindowVisible();
	}

	public void LoadInitialBundles() {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
			Debug.LogWarning("Start load initial bundles");
		}
		
		// The first callback switches the loading screen to Resources mode when loading starts;
		// the second switches it back and loads the garden.
		_initialBundlesLoader.LoadInitialBundles(OnInitialAssetsStartLoadCallback, OnInitialAssetsLoadCallback);
	}

	private void OnInitialAssetsStartLoadCallback() {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
			Debug.LogWarning("Initial bundles - show loading screen");
		}
		
		UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen").ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Resources);
	}

	public float GetBundlesLoadingProgressValue() {
		return _initialBundlesLoader.GetProgressValue();
	}

	private void OnInitialAssetsLoadCallback(bool result) {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
			Debug.LogWarningFormat("Initial bundles loaded (result: {0})", result);
		}

		// On a failed load nothing further happens: the screen stays in Resources mode and the
		// garden is not loaded.
		if(result) {
			UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen").ChangeLoadingMode(UISceneLoadingScreen.LoadingMode.Default);
			ContinueStartGame();
		}
	}

	private void HideButtons() {
		if(IsOnStartScreen) {
			ResetButton.SetActive(false);
			CheatButton.SetActive(false);
			StartButton.SetActive(false);
			FacebookButton.SetActive(false);
			CoinsButton.SetActive(false);
			GameName.SetActive(false);
		}
	}

	public void ShowFacebookButton() {
		FacebookButton.SetActive(true);
	}

	public void HideFacebookButton() {
		FacebookButton.SetActive(false);
	}

    private void FbAlreadyLoginCallBack(bool success)
    {
        if (success)
            FacebookButton.SetActive(false);
    }

	private void FbCheckAlreadyLogin() {
		var localSaves = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();

		if(localSaves != null) {
			// The coins and FB buttons are only shown here, never hidden, when the saved progress
			// flags are false.
			if(!localSaves["Progress"]["FbRewardReceived"].AsBool) {
                CoinsButton.SetActive(true);
			}

			if(!localSaves["Progress"]["EverLoginToFacebook"].AsBool) {
                FacebookButton.SetActive(true);
			}
		}
	}

	private IEnumerator LoadAfterAnimation(string name, Func<bool> isAnimationPlaying) {
		// Polls once per frame until the predicate reports the screen fully open.
		while(isAnimationPlaying())
			yield return null;
		// Cleared just before LoadScene so that the next Load is accepted.
		_loadingQueue = false;
        if (ResourceManager.GetGeneralSettings().DebugMode)
			Debug.Log(_loadingQueue);
		SceneManager.LoadScene(name);
	}

	private void ShowLoadingScreen() {
		var loadingScreen = UIMainController.Instance.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
		if(loadingScreen != null) {
			loadingScreen.OpenWindow();
			loadingScreen.ShowRandomHintText();
		}
	}
}
