/*
 * Runs one player's traffic with the game server: login and account linking, save load and upload
 * with conflict handling, periodic state checks, event tracking, purchase validation and
 * Facebook-authorized requests. Each operation fills a GameServerPostRequest with a path, payload
 * and callback, logs it when debug mode is on, and posts it through GameServerAPI. The matching
 * On... handler logs the response and updates shared state. That state is the current account (id,
 * token, session, linking state, in-progress and delayed save bodies), the social account
 * snapshot, the conflict resolver, the server timer and the check schedule. Most requests need a
 * session from a finished login; uploads start a login instead when the account is not linked.
 */
using SimpleJSON;
using UnityEngine;

public class GameServer 
{
   
	/// <summary>
	/// Built on the first read of Instance.
	/// </summary>
	private static GameServer _instance;
	
	private string _gameToken;

	/// <summary>
	/// Snapshot of the player's social identifiers. It is compared with a freshly built
	/// UserAccountData to detect a change of social login, and it supplies the identifiers for the
	/// link.login and link.service payloads.
	/// </summary>
	private UserAccountData _accountData;

	/// <summary>
	/// Its CurrentResolveStatus decides whether a save upload goes ahead, is dropped, or is
	/// preceded by a mismatch resolution.
	/// </summary>
	private SavesConflictResolver _conflictResolver = new SavesConflictResolver();

	private SessionTracker _sessionTracker = new SessionTracker();

	/// <summary>
	/// Synced with server timestamps from load, save and check responses; GetServerTime reads from
	/// it.
	/// </summary>
	private GameServerTimer _gsTimer = new GameServerTimer();

	/// <summary>
	/// Starts from the locally stored id and token with no session. It is replaced on first login
	/// and by ChangeAccount.
	/// </summary>
	private GameServerAccount _currentAccount;

	/// <summary>
	/// Account returned by a login whose token differs from the current one; ChangeAccount and the
	/// public LinkService clear it.
	/// </summary>
	private GameServerAccount _conflictAccount;

	/// <summary>
	/// Set true by a successful login, then overwritten by the status of every state.check
	/// response.
	/// </summary>
	private bool _isOnline;

	private GameServer()
	{
		// Missing stored values become empty strings, so Token is never null and an empty token
		// marks a first-time login in OnLogin.
		string id = GlobalStorageController.Instance.LocalStorage.GetGameId()  ?? string.Empty;
		string token = GlobalStorageController.Instance.LocalStorage.GetGameToken()  ?? string.Empty;
		_accountData = new UserAccountData();
		_currentAccount = new GameServerAccount(id, token, null);
		// float.MaxValue means no check is scheduled until EnableAutoChecker or DelayedCheck sets
		// a real time.
		NextCheckTime = float.MaxValue;
	}

	public static GameServer Instance
	{
		get
		{
			if (_instance == null)
			{
				// Assigning _instance before StartUpdater makes any read of Instance during
				// updater startup return this object instead of constructing another.
				_instance = new GameServer();
				_instance.StartUpdater();
			}
			return _instance;
		}
	}

	private GameServerAPI API
	{
		get { return MonoSingleton<GameServerAPI>.Instance; }
	}

	public string GetActualId
	{
		get { return _currentAccount.Id; }
	}

	/// <summary>
	/// Seconds between automatic state checks, because it is added to Time.time; 0 disables the
	/// auto checker.
	/// </summary>
	public int AutoCheckerInterval { get; private set; }

	/// <summary>
	/// Time.time value at which the next state check is due; float.MaxValue stands for none
	/// pending.
	/// </summary>
	public float NextCheckTime { get; private set; }

	public bool IsAutoCheckerEnabled
	{
		get { return AutoCheckerInterval > 0; }
	}

	public SessionTracker SessionTracker
	{
		get { return _sessionTracker; }
	}

	public string GetCurrentSessionId()
	{
		// Without a session the literal "UNAUTH" is returned. OnTrackEventOffline compares an
		// event pack's session with this value.
		return _currentAccount.IsAuthorized(GameServerAuthType.Session) ? _currentAccount.Session : "UNAUTH";
	}

	public bool IsOnline()
	{
		return _isOnline;
	}

	public GameServerTimerResult GetServerTime()
	{
		return _gsTimer.GetCurrentServerTS();
	}

	/// <summary>
	/// Try to log in to GameServer asynchronously
	/// </summary>
	/// <param name="callback">Callback to apply login result.</param>
	public void TryLogin(System.Action callback)
	{
		Login(callback);
	}

	/// <summary>
	/// Update user account data. Potentially can be changed when playser login with different social network account. 
	/// Check UserAccoundData instance and if there is any difference - initiate re-login procedure with new UserAccoundData;
	/// </summary>
	public void UpdateAccountData()
	{
		// While a login is in flight the change check is skipped entirely, and _accountData keeps
		// its old value.
		if (_currentAccount.LinkingState == AccountLinkingState.Linking)
		{
			return;
		}

		UserAccountData newAccountData = new UserAccountData();

		if (_accountData.IsChanged(newAccountData))
		{
			_accountData = newAccountData;
			// Login posts only when LinkingState is None, so the account is unlinked before the
			// new login is started.
			_currentAccount.Unlink();
			Login(() => { });
		}
	}

	/// <summary>
	/// Load state from server
	/// </summary>
	/// 
	/// <param name="account">Account whose session is used for authorization on GameServer.</param>
	/// 
	/// <param name="callback">Action which will be invoked on save loaded</param>
	public void LoadSave(GameServerAccount account, System.Action<SaveData> callback)
	{
		// Authorizes with the given account's session, which need not be the current account.
		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "state.load";
		postReq.callback = (GameServerResponse response) => { OnLoadSave(response, callback); };
		DebugRequest("LOAD_SAVE", postReq);
		
		API.Post(postReq, account, GameServerAuthType.Session);
	}


	public void UploadSave(JSONObject data)
	{
		UploadSave(_currentAccount, data);
	}

	public void UploadSave(GameServerAccount account, JSONClass data)
	{
		// Converts between the two JSON libraries by serializing to text and parsing it again.
		JSONObject jsonObject = new JSONObject(data.ToString());
		UploadSave(account, jsonObject);
	}

	public void LinkService(GameServerAccount conflictAccount, string reason)
	{
		// Drops any pending conflict account and links the service named by reason to the current
		// account.
		_conflictAccount = null;
		LinkService(reason);
	}

	/// <summary>
	/// Changes current account.
	/// </summary>
	public void ChangeAccount(GameServerAccount newAccount)
	{
		_currentAccount = newAccount;
		
		// Persisting id and token lets the constructor restore this account on the next launch.
		GlobalStorageController.Instance.LocalStorage.SaveGameId(_currentAccount.Id);
		GlobalStorageController.Instance.LocalStorage.SaveGameToken(_currentAccount.Token);
		_conflictAccount = null;

		OnUserIdChanged();
	}

	public void TrackEvent(JSONObject eventData)
	{
		// Without a session the event is dropped silently, with no retry or queue.
		if (!_currentAccount.IsAuthorized(GameServerAuthType.Session))
		{
			return;
		}
		
		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "track";
		postReq.postData = eventData;
		postReq.callback = (GameServerResponse response) => { DebugResponse("ON_TRACK_EVENT", response); };

		DebugRequest("TRACK_EVENT", postReq);
		
		API.Post(postReq, _currentAccount, GameServerAuthType.Session);
	}

	public void TrackOfflineEvent(GameServerOfflineEventsPack ep, System.Action<GameServerResponse> callback)
	{
		// Sending only for authorized with session id
		if (!ep.IsAuthorized(GameServerAuthType.Session))
		{
			return;
		}
		
		GameServerPostRequest<OfflineEventsPackDTO> postReq = new GameServerPostRequest<OfflineEventsPackDTO>();
		postReq.path = "track.offline";
		postReq.postData = new OfflineEventsPackDTO(ep.List);
		postReq.callback = (GameServerResponse response) => { OnTrackEventOffline(response, ep.SessionId, callback); };
		
		DebugRequest("TRACK_OFFLINE_EVENT", postReq);
		
		// Uses the pack's own credentials rather than the current account, so packs recorded under
		// an older session are sent with that session.
		API.Post(postReq, ep, GameServerAuthType.Session);
	}

	/// <summary>
	/// Checks the server state: session, pending payments and messages.
	/// </summary>
	public void CheckServer()
	{
		// With no session nothing is sent; the next check is only rescheduled. For example, with
		// an interval of 30 at Time.time 100, it is next due at 130.
		if (!_currentAccount.IsAuthorized(GameServerAuthType.Session))
		{
			if (IsAutoCheckerEnabled)
			{
				NextCheckTime = Time.time + AutoCheckerInterval;
			}
			return;
		}

		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "state.check";
		postReq.callback = OnCheckServer;
		
		DebugRequest("STATE_CHECK", postReq);
		
		// Parks the schedule while the request is in flight; OnCheckServer sets a new time only
		// when the auto checker is still enabled.
		NextCheckTime = float.MaxValue;
		
		API.Post(postReq, _currentAccount, GameServerAuthType.Session);
	}

	public void EnableAutoChecker(int interval = ConstantsNetwork.AUTO_CHECKER_DEFAULT_INTERVAL)
	{
		AutoCheckerInterval = interval;
		// The first check runs immediately instead of waiting one interval.
		CheckServer();
	}

	public void DisableAutoChecker()
	{
		AutoCheckerInterval = 0;
		// A check already in flight will not reschedule, because OnCheckServer tests
		// IsAutoCheckerEnabled.
		NextCheckTime = float.MaxValue;
	}

	public void DelayedCheck(float time)
	{
		// Overrides any existing schedule and works even when the auto checker is disabled.
		NextCheckTime = Time.time + time;
	}

	/// <summary>
	/// Send FB request (FB invite  request, for example)
	/// if no session
	/// application will try to used authentificated FB account
	/// 
	/// if no authentificated account the request is not sent
	/// </summary>
	/// <param name="path">Path on server.</param>
	/// <param name="json">JSON payload.</param>
	/// <param name="respDataType">Response JSON object.</param>
	/// <param name="callback">Callback.</param>
	public void SendFBRequest(string path, JSONObject json, GameServerResponseDataType respDataType = GameServerResponseDataType.JSONClass, System.Action<GameServerResponse> callback = null)
	{
		// A session is preferred; Facebook authorization is the fallback, and with neither the
		// request is not sent.
		GameServerAuthType usedAuthType = GameServerAuthType.Session;
		
		if (!_currentAccount.IsAuthorized(GameServerAuthType.Session))
		{
			if (_currentAccount.IsAuthorized(GameServerAuthType.Facebook))
			{
				usedAuthType = GameServerAuthType.Facebook;
			}
			else
			{
				// no authorization for requests (for example, when user logged out of game and not logged in yet, all game requests sent to server should cancelled until login finished)
				return;
			}
		}
		
		
		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = path;
		postReq.callback = (GameServerResponse response) => { OnSendFBRequest(path, response, callback); };
		postReq.postData = json;
		postReq.responseDataType = respDataType;
		
		DebugRequest("FB_REQUEST_" + path, postReq);
		
		API.Post(postReq,_currentAccount, usedAuthType);
	}

	public void ScheduleFBNotification(string key, int timeInSeconds = 0)
	{
		// A timeInSeconds of 0 leaves out the timeout field, as GetFBNotificationPostData shows.
		SendFBRequest("notifications.enqueue", GetFBNotificationPostData(key, timeInSeconds));
	}

	public void ValidatePurchase(JSONObject depositData, System.Action<ValidationResult> onValidateCallback)
	{
		// Unlike TrackEvent, there is no session precheck here; the request is posted with session
		// auth whatever the account state.
		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "track.deposit";
		postReq.postData = depositData;
		postReq.callback = (GameServerResponse response) => { OnValidatePurchase(response, onValidateCallback); };
		
		DebugRequest("VALIDATE_RECEIPT", postReq);
		
		API.Post(postReq, _currentAccount, GameServerAuthType.Session);
	}

	public bool GetInvitations(System.Action<GameServerResponse> callback)
	{
		if (!_currentAccount.IsAuthorized(GameServerAuthType.Session))
		{
			// The false result tells the caller that the callback will never run.
			return false;
		}

		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "invitations";
		postReq.callback = (GameServerResponse response) =>
		{
			DebugResponse("ON_GOT_INVITATIONS", response);
			callback(response);
		};
		
		DebugRequest("GET_INVITATIONS", postReq);
		
		API.Post(postReq, _currentAccount, GameServerAuthType.Session);
		return true;
	}

	/// <summary>
	/// Starts the updater.
	/// </summary>
	private void StartUpdater()
	{
		// The updater is a component on the same object as the GameServerAPI singleton and
		// receives this instance.
		API.GetComponent<GameServerUpdater>().StartUpdater(this);
	}

	/// <summary>
	/// Try to log in to GameServer asynchronously
	/// </summary>
	/// <param name="callback">Callback to apply login result.</param>
	private void Login(System.Action callback)
	{
		// A login already in flight or finished completes at once through the callback, without a
		// request.
		if (_currentAccount.LinkingState != AccountLinkingState.None)
		{
			callback();
			return;
		}
		// Marks the login as in flight before posting, so overlapping Login and UpdateAccountData
		// calls return early.
		_currentAccount.StartLinking();

		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "link.login";
		postReq.postData = GetLoginPostData(_currentAccount.Token, _accountData);
		postReq.callback = (GameServerResponse response) => { OnLogin(response, callback); };

		DebugRequest("LOGIN", postReq);
		
		// Posted without an account or auth type; the stored token travels inside the body
		// instead.
		API.Post(postReq);
	}

	private void LinkService(string reason)
	{
		JSONObject postData = GetLinkServicePostData(_accountData, reason);
		
		// A null payload means the requested service has no identifier in _accountData, so the
		// account is unlinked and nothing is sent.
		if (postData == null)
		{
			_currentAccount.Unlink();
			return;
		}

		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "link.service";
		postReq.postData = postData;
		postReq.callback = (GameServerResponse response) => { OnLinkService(response, _currentAccount); };
		
		DebugRequest("LINK_SERVICE", postReq);
		
		// Bearer auth, unlike the session auth of the other account requests. On success
		// OnLinkService uploads the local saves again.
		API.Post(postReq, _currentAccount, GameServerAuthType.Bearer);
	}

	private void UploadSave(GameServerAccount account, JSONObject data)
	{
		// Each gate below either re-logs in or hands off to the conflict resolver, and drops this
		// save. Only a linked, token-bearing, unchanged and synchronized account reaches the
		// upload.
		if (account.LinkingState != AccountLinkingState.Linked)
		{
			TryLogin(() => { });	
			return;
		}

		if (string.IsNullOrEmpty(account.Token))
		{
			AppUtils.LogToUnityServer("Token is absent (UploadSave)");
			TryLogin(() => { });
			return;
		}

		//check for account data changes
		UserAccountData newAccountData = new UserAccountData();
		if (_accountData.IsChanged(newAccountData))
		{
			_accountData = newAccountData;
			_currentAccount.Unlink();
			TryLogin(() => { });
			return;
		}

		// An unsynchronized account goes through the start-conflict resolution, and this save is
		// discarded.
		if (!_currentAccount.IsSynchronized())
		{
			//simple resolve when local previous is 0, but server previous is not
			_conflictResolver.ResolveSaveConflictOnStart(account, (result) => { });
			return;
		}

		// if we have saves conflict - restore conflict on every save request (Should be separate request?)
		if (_conflictResolver.CurrentResolveStatus == ResolveStatus.ResolvingSaves)
		{
			_conflictResolver.ResolveSaveConflictOnStart(account, (result) => { });
			return;
		}

		// A pending mismatch is resolved, but unlike the cases above the upload still proceeds.
		if (_conflictResolver.CurrentResolveStatus == ResolveStatus.ResolvingSavesOnMismatch)
		{
			_conflictResolver.ResolveSaveConflictOnMismatch(account, (result) => { });
		}

		// Returns null when an upload is in flight; the body is then queued as the delayed save
		// and sent by OnUploadSave.
		JSONObject postData = GetUploadSavePostData(account, data);
		if (postData != null)
		{
			// The body just built is now InProgressSaveRequestBody, which is what this overload
			// sends.
			UploadSave(account);
		}
	}

	private void UploadSave(GameServerAccount account)
	{
		GameServerPostRequest postReq = new GameServerPostRequest();
		postReq.path = "state.save";
		// The in-progress body stays set until OnUploadSave clears it, which blocks concurrent
		// uploads.
		postReq.postData = account.InProgressSaveRequestBody;
		postReq.callback = (GameServerResponse response) => { OnUploadSave(response, account); };
		
		DebugRequest("UPLOAD_SAVE", postReq);
		
		API.Post(postReq, account, GameServerAuthType.Session);
	}

	private void OnUserIdChanged()
	{
		// Skipped when no analytics controller exists yet.
		if (MonoSingleton<AnalyticsController>.HasInstance)
		{
			MonoSingleton<AnalyticsController>.Instance.SetUserId(this.GetActualId);
		}
	}

	private void OnLogin(GameServerResponse response, System.Action callback)
	{
		DebugResponse("ON_LOGIN", response);
		
		//if login failed - just start game with local saves.
		if (response.status != GameServerResponseStatus.Ok)
		{
			JSONClass s = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();
			
			//relogin is useless - user can reopen app
			_currentAccount.Unlink();
			callback();
			return;
		}
		
		// Set before the token and session are checked, so a login with a malformed reply still
		// counts as online.
		_isOnline = true;

		LoginData logData = ParseLoginData(response);

		if (string.IsNullOrEmpty(logData.token) || string.IsNullOrEmpty(logData.session))
		{
			AppUtils.LogToUnityServer(string.Format("On Login Error {0}", response.responseString));
			JSONClass s = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();
			
			//relogin is useless - user can reopen app
			_currentAccount.Unlink();
			callback();
			return;
		}
		

		// Three cases. An empty stored token is a first login, a matching token is a reconnect of
		// the same account, and a different token is an account conflict left to the resolver.
		if (string.IsNullOrEmpty(_currentAccount.Token))
		{
			//logging first time
			_currentAccount = new GameServerAccount(logData.id, logData.token, logData.session);
			GlobalStorageController.Instance.LocalStorage.SaveGameId(_currentAccount.Id);
			GlobalStorageController.Instance.LocalStorage.SaveGameToken(_currentAccount.Token);

			// simple resolve - load server save if previous more then 0
			_conflictResolver.ResolveSaveConflictOnStart(_currentAccount, (result) => { callback(); });	
			
			OnUserIdChanged();
		}
		else if (_currentAccount.Token.Equals(logData.token))
		{
			//load account with same id. Ok strategy when login from the network.
			_currentAccount.SetLinked(logData.session);
			// When the account is already synchronized no resolution is needed and the game
			// continues at once.
			if (_currentAccount.IsSynchronized())
			{
				// perfect case - same account loaded from network - don't need to do anything
				callback();
			}
			else
			{
				//happy case - reconnect with same account
				//warning! - in this case - we have probelm - all saves on client should be removed and resynced.
				//it is a case, when user logout from game manually (remove local UID)
				GlobalStorageController.Instance.LocalStorage.SaveGameId(_currentAccount.Id);
				GlobalStorageController.Instance.LocalStorage.SaveGameToken(_currentAccount.Token);
				_conflictResolver.ResolveSaveConflictOnStart(_currentAccount, (result) => { callback(); });
			}
		}
		else //account changed.
		{
			//show conflict modal on acount change.
			_currentAccount.Unlink();
			_conflictAccount = new GameServerAccount(logData.id, logData.token, logData.session);
			_conflictResolver.ResolveAccountConflictOnStart(_currentAccount, _conflictAccount, logData.reason, (result) => { callback(); });	
		}
	}

	private void OnLinkService(GameServerResponse response, GameServerAccount acc)
	{
		DebugResponse("ON_LINK_SERVICE", response);
		// After a successful link, the local saves are pushed to the current account.
		if (response.status == GameServerResponseStatus.Ok)
		{
			JSONClass s = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();
			UploadSave(_currentAccount, s);
		}
	}

	private void OnLoadSave(GameServerResponse response, System.Action<SaveData> callback)
	{
		DebugResponse("ON_LOAD_SAVE", response);

		// The callback always receives a SaveData; on failure its error flag is set and the other
		// fields stay default.
		SaveData sd = ParseSaveData(response);
		callback(sd);
		
		if (response.status == GameServerResponseStatus.Ok)
		{
			_gsTimer.UpdateServerTS(sd.ts);
		}
	}

	private void OnUploadSave(GameServerResponse response, GameServerAccount account)
	{
		DebugResponse("ON_UPLOAD_SAVE", response);
		
		// Cleared before the status is checked, so a failed upload never blocks the next one.
		account.InProgressSaveRequestBody = null;
		
		if (response.status == GameServerResponseStatus.Ok)
		{
			// The server's date becomes SaveDate, which the next body sends as previous.
			long newSaveTs = ParseLongFixed(((string) response.data["date"]));
			account.SaveDate = newSaveTs;

			//if has delayed save - want to upload it immdiately
			if (account.DelayedSaveRequestBody != null)
			{
				account.InProgressSaveRequestBody = account.DelayedSaveRequestBody;
				account.DelayedSaveRequestBody = null;
				
				// The delayed body was built with an older SaveDate. For example, queued with
				// previous 1000 while the server answers 1005, it is sent with previous 1005.
				account.InProgressSaveRequestBody.SetField("previous", account.SaveDate);

				UploadSave(account);
			}

			_gsTimer.UpdateServerTS(newSaveTs);
		}
		else if (response.status == GameServerResponseStatus.GameError && response.errorCode == 100)
		{
			//resolve mismatch
			account.DelayedSaveRequestBody = null;
			_conflictResolver.ResolveSaveConflictOnMismatch(account, (result) => { });
		}
	}

	private void OnCheckServer(GameServerResponse response)
	{
		DebugResponse("ON_STATE_CHECK", response);
		
		if (IsAutoCheckerEnabled)
		{
			// Rescheduled whatever the response status, so a failed check is retried one interval
			// later.
			NextCheckTime = Time.time + AutoCheckerInterval;
		}

		_isOnline = response.status == GameServerResponseStatus.Ok;
		
		if (response.status == GameServerResponseStatus.Ok)
		{
			CheckData checkData = ParseCheckData(response);
			
			// if has payments 
			ValidateNextIAP();

			// track offline events
			this.SessionTracker.TrackOfflineEvents();
			
			// apply new messages from server
			int pendingMessagesCount = checkData.requestsCount + checkData.giftsCount;
			SimpleMonoSingleton<MessagesManager>.Instance.UpdateMessagesCount(pendingMessagesCount);

			// synchronize gs time
			_gsTimer.UpdateServerTS(checkData.ts);
		}
	}

	private void OnSendFBRequest(string path, GameServerResponse response, System.Action<GameServerResponse> callback)
	{
		DebugResponse("ON_FB_RESPONSE_" + path, response);
		
		if (callback != null)
		{
			callback(response);
		}
	}

	private void OnValidatePurchase(GameServerResponse response, System.Action<ValidationResult> callback)
	{
		DebugResponse("ON_VALIDATE_RECEIPT", response);
		
		// With a null callback the result is only logged. Non-Ok gives Error, Ok without data
		// gives Failed, and Ok with data gives Success or SuccessTest depending on the test flag.
		if (callback != null)
		{
			if (response.status == GameServerResponseStatus.Ok)
			{
				if (response.data != null)
				{
					string payId = response.data["id"];
					bool isTest = response.data["test"].AsBool;
					
					Debug.Log("Received transaction id = " + payId + " " + isTest);
					
					callback(isTest ? ValidationResult.SuccessTest : ValidationResult.Success);
				}
				else
				{
					callback(ValidationResult.Failed);
				}
			}
			else
			{
				callback(ValidationResult.Error);
			}
		}
	}

	private void OnTrackEventOffline(GameServerResponse response, string sid, System.Action<GameServerResponse> callback)
	{
		DebugResponse("ON_TRACK_OFFLINE_EVENT", response);

		// Track(Event) offline returns response just the passed callback
		callback(response);
		
//		Ok response contains field "session" that has new session ID if server marked any 
//		events (take this last non-empty value if several events received in response package)

		if (response.status == GameServerResponseStatus.Ok && response.data != null && sid.Equals(GetCurrentSessionId()))
		{
			string newSessionId = response.data["session"];

			if (!string.IsNullOrEmpty(newSessionId) && _currentAccount.IsAuthorized(GameServerAuthType.Session))
			{
				string oldSessionId = _currentAccount.Session;
				_currentAccount.UpdateSessionId(newSessionId);
				// convert track offline event request
				this.SessionTracker.UpdateSessionId(oldSessionId, newSessionId);
			}
		}
	}

	/***********
	 * Debug
	 ***********/

	private void DebugRequest(string name, GameServerRequest request)
	{
		// Logging happens only in debug mode.
		if (!ResourceManager.GetGeneralSettings().DebugMode)
		{
			return;
		}

		GameServerPostRequest postReq = request as GameServerPostRequest;
		if (postReq != null)
		{
			// Login and link payloads carry tokens, so their bodies are logged as "<hidden>".
			bool hasSecrets = postReq.path == "link.login" || postReq.path == "link.service";
			Debug.LogWarningFormat("{0} POST {1} {2}", name, postReq.path, hasSecrets ? "<hidden>" : postReq.postData != null ? postReq.postData.ToString() : "null");
		}
		else
		{
			Debug.LogWarningFormat("{0} GET {1}", name, request.path);
		}
	}

	private void DebugResponse(string name, GameServerResponse response)
	{
		if (!ResourceManager.GetGeneralSettings().DebugMode)
		{
			return;
		}

		// Ok responses are logged as warnings and errors as errors; any other status logs nothing.
		switch (response.status)
		{
			case GameServerResponseStatus.WWWError :
				Debug.LogErrorFormat("{0} SERVER ERROR", name);
				break;

			case GameServerResponseStatus.GameError :
				Debug.LogErrorFormat("{0} GAME ERROR {1}", name, response.gameErrorMessage);
				break;
			
			case GameServerResponseStatus.Ok :
				switch (response.dataType)
				{
					case GameServerResponseDataType.Empty :
						Debug.LogWarningFormat("{0} OK", name);
						break;
					
					case GameServerResponseDataType.JSONClass :
						Debug.LogWarningFormat("{0} OK {1}", name, response.data != null ? response.data.ToString() : string.Empty);
						break;
					
					case GameServerResponseDataType.JSONArray :
						Debug.LogWarningFormat("{0} OK {1}", name, response.arrayData != null ? response.arrayData.ToString() : string.Empty);
						break;
					
				}
				break;
		}
	}

	/// <summary>
	/// Overload for typed requests such as the offline event pack; the payload is logged through
	/// SerializationUtils.
	/// </summary>
	private void DebugRequest<T>(string name, GameServerPostRequest<T> request)
	{
		if (!ResourceManager.GetGeneralSettings().DebugMode)
		{
			return;
		}

		Debug.LogWarningFormat("{0} POST {1} {2}", name, request.path, request.postData != null ? SerializationUtils.Serialize(request.postData) : "null");
	}
	

	/***********
	 * Parse
	 ***********/

	private LoginData ParseLoginData(GameServerResponse response)
	{
		LoginData logData = new LoginData();

		// A non-Ok response yields a LoginData whose fields stay default; OnLogin calls this only
		// after checking for Ok.
		if (response.status == GameServerResponseStatus.Ok)
		{
			logData.id = response.data["id"];
			logData.token = response.data["token"];
			logData.reason = response.data["reason"];
			logData.session = response.data["session"];
		}

		return logData;
	}

	private SaveData ParseSaveData(GameServerResponse response)
	{
		SaveData sd = new SaveData();
		
		if (response.status == GameServerResponseStatus.Ok)
		{
			sd.id = response.data["id"];
			// The as-cast leaves state null when the server's value is not a JSON object.
			sd.state = response.data["state"] as JSONClass;
			sd.date = ParseLongFixed(response.data["date"]);
			sd.ts = ParseLongFixed(response.data["ts"]);
		}
		else
		{
			sd.error = true;
		}

		return sd;
	}

	private CheckData ParseCheckData(GameServerResponse response)
	{
		CheckData checkData = new CheckData();

		if (response.status == GameServerResponseStatus.Ok)
		{
			checkData.tempPaymentsArray = response.data["payments"].AsArray;
			checkData.requestsCount = response.data["requests"].AsInt;
			checkData.giftsCount = response.data["gifts"].AsInt;
			checkData.ts = ParseLongFixed(response.data["ts"]);
		}

		return checkData;
	}

	/// <summary>
	/// TryParse leaves the result at 0 on null, empty, non-numeric or overflowing input, so "1700"
	/// gives 1700 and "abc" gives 0.
	/// </summary>
	private long ParseLongFixed(string s)
	{
		long result;
		long.TryParse(s, out result);
		return result;
	}

	/***********
	 * Post data 
	 ***********/

	private JSONObject GetLoginPostData(string gameToken, UserAccountData uaData)
	{
		JSONObject jo = new JSONObject();

		// Each social identifier is sent only when present. The token is omitted when empty, which
		// is how a first login is sent.
		if (uaData.FBToken != null)
		{
			jo.AddFieldEscaped("facebook", uaData.FBToken);
		}

		if (uaData.GooglePlayId != null)
		{
			jo.AddFieldEscaped("gplay", uaData.GooglePlayId);
		}

		if (uaData.GameCenterId != null)
		{
			jo.AddFieldEscaped("gamecenter", uaData.GameCenterId);
		}

		if (!string.IsNullOrEmpty(gameToken))
		{
			jo.AddFieldEscaped("token", gameToken);
		}

		jo.AddFieldEscaped("device", SystemInfo.deviceUniqueIdentifier + string.Empty);
		jo.AddFieldEscaped("platform", "android");

		jo.AddFieldEscaped("version", AppUtils.GetMobileOSVersion());
		jo.AddFieldEscaped("name", AppUtils.GetDeviceModel());
		jo.AddFieldEscaped("daid", AppUtils.GetAdvertisingId());
		jo.AddFieldEscaped("locale", Language.CurrentLanguage().ToString().ToLower());
		string id = AppUtils.GetAdvertisingId();
		jo.AddFieldEscaped("params", "AID=" + id);
		jo.AddFieldEscaped("referrer", AppUtils.GetInstallReferrer());
		// client game version
		jo.AddFieldEscaped("gv", Application.version);

		jo.AddField("time", DateTimeUtils.GetCurrentTimeInMs());

		jo.AddField("resolution", AppUtils.GetScreenResolutionString());
		
		// The inviter field is added only when an inviter id exists.
		string inviterId = FacebookActions.GetFBInviterId();
		jo.AddFieldIfNotNullAndNotEmpty("inviter", inviterId);

		return jo;
	}

	private JSONObject GetLinkServicePostData(UserAccountData uaData, string service)
	{
		string token = string.Empty;

		// The service name selects the identifier. An unknown name leaves token empty, so the
		// method returns null.
		switch (service)
		{
			case "facebook":
				token = uaData.FBToken;
				break;

			case "gplay":
				token = uaData.GooglePlayId;
				break;

			case "gamecenter":
				token = uaData.GameCenterId;
				break;
		}

		if (string.IsNullOrEmpty(token))
		{
			//impossible to add service;
			return null;
		}

		JSONObject jo = new JSONObject(JSONObject.Type.OBJECT);
		jo.AddField("service", service);
		jo.AddField("token", token);

		return jo;
	}

	private JSONObject GetUploadSavePostData(GameServerAccount account, JSONObject data)
	{
		// The body carries the save state, the current language and the last confirmed save date
		// as previous.
		JSONObject jo = new JSONObject(JSONObject.Type.OBJECT);
		jo.AddField("state", data);
		string lang = Language.CurrentLanguage().ToString().ToLower();
		jo.AddField("lang", lang);
		jo.AddField("previous", account.SaveDate);
		
		if (account.InProgressSaveRequestBody != null)
		{
			// Replaces any older delayed body, so only the latest save waits behind the in-flight
			// upload.
			account.DelayedSaveRequestBody = jo;
			return null;
		}
		else
		{
			account.InProgressSaveRequestBody = jo;
			account.DelayedSaveRequestBody = null;
		}
		
		return jo;
	}


	private JSONObject GetFBNotificationPostData(string key, int timeInSeconds = 0)
	{
		JSONObject jo = new JSONObject(JSONObject.Type.OBJECT);
		jo.AddField("template", key);
		
		if (timeInSeconds > 0)
		{
			jo.AddField("timeout", timeInSeconds);
		}
		
		return jo;
	}
	
	void ConsumeFBPayments()
	{
		// Uses the payment system as an FBPaymentSystem and reports that its payments were
		// consumed on the server.
		FBPaymentSystem fbPS = MonoSingleton<IapController>.Instance.PaymentSystem as FBPaymentSystem;
		fbPS.OnPaymentsConsumedOnServer();
	}
	
	/// <summary>
	/// Returns a JSON array of payment ids consumed on the client. Null means no IapController, a
	/// non-Facebook payment system, or zero ids.
	/// </summary>
	JSONObject GetFBPaymentIds()
	{
		if (!MonoSingleton<IapController>.HasInstance)
		{
			return null;
		}
		
		FBPaymentSystem fbPS = MonoSingleton<IapController>.Instance.PaymentSystem as FBPaymentSystem;
		JSONObject result = new JSONObject();

		if (fbPS != null)
		{
			int count = 0;
			foreach (var id in fbPS.GetConsumedOnClientPaymentIds())
			{
				result.Add(id);
				count++;
			}
            
			if (count > 0)
			{
				return result;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Passes the server's payments array to the Facebook payment system for checking; skipped when
	/// no IapController exists.
	/// </summary>
	void OnNewFBPaymentsReceived(JSONArray paymentsData)
	{
		if (!MonoSingleton<IapController>.HasInstance)
		{
			return;
		}
		
		FBPaymentSystem fbPS = MonoSingleton<IapController>.Instance.PaymentSystem as FBPaymentSystem;
		fbPS.CheckPaymentsOnServer(paymentsData);
	}

	/// <summary>
	/// Asks the store payment system to validate its next purchase after a successful state check;
	/// skipped when no IapController exists.
	/// </summary>
	private void ValidateNextIAP()
	{
		if (!MonoSingleton<IapController>.HasInstance)
		{
			return;
		}

		MobileStorePaymentSystem paySystem = MonoSingleton<IapController>.Instance.PaymentSystem as MobileStorePaymentSystem;
		paySystem.ValidateNext();
	}
}
