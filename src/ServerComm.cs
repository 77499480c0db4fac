/*
 * Runs one connection manager for the game backend that survives scene loads. Awake opens a socket
 * to a main server, Init asks that server which game server to use, and the reply swaps the socket
 * to that server, then creates an account or logs in depending on whether PlayerPrefs holds a user
 * id. Update then retries the server lookup, sends keep-alives, retries failed logins and hands
 * incoming replies to the callbacks passed with each request. The public event methods share the
 * userId and sessionId those replies fill in and send nothing until a session exists.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using jaldator.protocol;
using System.Collections.Generic;
using System.Globalization;

public class ServerComm : MonoBehaviour {
	/// <summary>
	/// Both intervals are in seconds and are compared against Time.time in Update, so they count
	/// game time since startup.
	/// </summary>
	private const int GET_GAME_SERVER_INTERVAL_SECONDS = 300;
	private const int KEEP_ALIVE_INTERVAL_SECONDS = 240;
	private const string baseUrl = "https://sc-bo.game-backend.example/games/";
	/// <summary>
	/// PlayerPrefs key for the persisted user id; -1 is stored or read when there is no usable
	/// account, which sends the next connection down the create-account path.
	/// </summary>
	private const string USER_ID_FIELD_NAME = "SC_userId";

	[SerializeField]
	protected bool verbose;
	[SerializeField]
	protected bool verboseSocket;
	[SerializeField]
	protected string mainServerIp = "203.0.113.10";
	[SerializeField]
	protected int mainServerPort = 443;
	[SerializeField]
	protected int gameId = 1;
	[SerializeField]
	protected string secretKey = string.Empty;
	[SerializeField]
	protected int clientVersion = 1;

	/// <summary>
	/// Starts out pointing at the main server and is replaced by a socket to the game server once
	/// GetGameServerInfo answers; every later request goes through whichever socket is current.
	/// </summary>
	private ClientSocket cs;
	private int gameServerPort;
	private string mobileDeviceId;
	private string languageCode;
	private Action onUpdateRequired;
	private OnLoginResponseCallback loginCallback;
	/// <summary>
	/// -1 means no lookup has been started, so Update does not call getGameServer before Init has
	/// run once.
	/// </summary>
	private float getGameServerNextAttemptTime = -1.0f;
	private string gameServerIp = string.Empty;
	/// <summary>
	/// Values of zero or less mean no login retry is scheduled; a failed create-account or login
	/// sets it 30 seconds ahead.
	/// </summary>
	private float loginNextAttemptTime = -1.0f;
	/// <summary>
	/// These wrappers get their enum values in Init, and the same objects are placed in every
	/// create-account and login request.
	/// </summary>
	private SNType snType = new SNType();
	private ClientType clientType = new ClientType();
	/// <summary>
	/// Stays -1 until a login, account creation, social connect or re-login reply supplies a
	/// session; IsReady depends on this value alone.
	/// </summary>
	private long sessionId = -1;
	private int userId = -1;

	public delegate void OnLoginResponseCallback(bool success, int level, int score, int lives, int softCurrency, int hardCurrency, int energy);
	public delegate void OnUserSNConnectCallback(bool success, int level, int score, int lives, int softCurrency, int hardCurrency, int energy);

	private static ServerComm instance = null;
	public static ServerComm Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Keeps only the first instance: a later copy is destroyed before it reads PlayerPrefs or
	/// opens a socket, so Instance always refers to the object that owns the socket.
	/// </summary>
	protected void Awake() {
		if (null != instance && this != instance) {
			log ("Duplicate ServerComm instance! destroying it...");
			DestroyImmediate(gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad(gameObject);

			userId = PlayerPrefs.GetInt(USER_ID_FIELD_NAME, -1);
			Debug.Log ("cs = new ClientSocket");
			cs = new ClientSocket(mainServerIp, mainServerPort, verboseSocket, onSessionExpired);
		}
	}

	/// <summary>
	/// Must run after Awake, because getGameServer sends through the socket Awake creates; the
	/// callbacks stored here are used later by the lookup and login replies.
	/// </summary>
	public void Init(SNType.SNTypeEnum snType, string mobileDeviceId, ClientType.ClientTypeEnum clientType, string languageCode, Action onUpdateRequired = null, OnLoginResponseCallback loginCallback = null) {
		this.snType.snType = snType;
		this.mobileDeviceId = mobileDeviceId;
		this.clientType.clientType = clientType;
		this.languageCode = languageCode;
		this.onUpdateRequired = onUpdateRequired;
		this.loginCallback = loginCallback;

		getGameServer();
	}

	void Update() {
		// Retries the lookup at most once per GET_GAME_SERVER_INTERVAL_SECONDS, because
		// getGameServer moves the next attempt time ahead again; in a frame that retries, incoming
		// messages are not processed.
		if (string.Empty == gameServerIp &&
			getGameServerNextAttemptTime != -1 &&
			getGameServerNextAttemptTime < Time.time) {
			getGameServer();
		} else {
			// send keepAlive if necessary
			if (IsReady () &&
				cs.GetLastNetworkEventTime () > 0.0f &&
				(Time.time - cs.GetLastNetworkEventTime () >= KEEP_ALIVE_INTERVAL_SECONDS)) {
					sendKeepAlive ();
			}

			// login if we got no action for the duration
			if ((loginNextAttemptTime > 0.0f) && (loginNextAttemptTime < Time.time)) {
				// Clearing the schedule before the attempt makes each scheduled retry fire once; a
				// new retry is only set if that attempt also reaches the retry delegate.
				loginNextAttemptTime = -1.0f;
				
				if (-1 == userId) {
					createAccount ();
				} else {
					login ();
				}
            }

            // Replies to requests are dispatched here, so the response delegates below run on the
            // main thread during Update.
            cs.HandlePendingIncomingMessages();
        }
    }
    
	/// <summary>
	/// The event methods below check this and return false without sending or queuing anything when
	/// there is no session, so events raised before login are dropped.
	/// </summary>
	public bool IsReady() {
        return (sessionId != -1);
	}

	/// <summary>
	/// On success, the server's login data replaces both the user id and the session and the new id
	/// is persisted; the callback receives zeros when the reply carries no login data, even if
	/// success is reported.
	/// </summary>
	public bool OnUserSNConnect(SNType.SNTypeEnum snType, string snUserId, OnUserSNConnectCallback callback = null) {
		if (IsReady()) {
			UserSNConnectRequest request = new UserSNConnectRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.connectedSNType = new SNType();
			request.connectedSNType.snType = snType;
			request.connectedSNUserId = snUserId;
			
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.USER_SN_CONNECT_REQUEST,
				request,
				delegate (ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms) {
					UserSNConnectResponse response = ProtoBuf.Serializer.Deserialize<UserSNConnectResponse>(ms);
					
					if (response.success) {
						log ("UserSNConnectRequest, new user id:" + response.loginResponse.userId);
						userId = response.loginResponse.userId;
						sessionId = response.loginResponse.sessionId;
						PlayerPrefs.SetInt(USER_ID_FIELD_NAME, userId);
					} else {
						log ("UserSNConnectRequest failed.");
					}
					
					if (callback != null) {
						if (response.loginResponse != null) {
							callback(response.success, response.loginResponse.level, response.loginResponse.score, response.loginResponse.lives, response.loginResponse.softCurrency, response.loginResponse.hardCurrency, response.loginResponse.energy);
						} else {
							callback(response.success, 0, 0, 0, 0, 0, 0);
						}
					}
				},
				null,
				false);
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Each of the following event methods copies the current userId and sessionId into its request
	/// and sends it without a reply handler, so the server's answer is ignored.
	/// </summary>
	public bool OnUserSNDisconnect() {
		if (IsReady()) {
			UserSNDisconnectRequest request = new UserSNDisconnectRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.USER_SN_DISCONNECT_REQUEST,
				request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnUserActive() {
		if (IsReady()) {
			UserActiveRequest request = new UserActiveRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.USER_ACTIVE_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnLevelEnd(int levelId, bool won, int movesLeft, int durationSeconds) {
		if (IsReady()) {
			LevelEndRequest request = new LevelEndRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.levelId = levelId;
			request.won = won;
			request.movesLeft = movesLeft;
			request.duration = durationSeconds;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.LEVEL_END_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnItemPurchased(string itemName, float itemPrice, int levelId, bool hardCurrency, int coinsAfterBuy) {
		if (IsReady()) {
			ItemPurchasedRequest request = new ItemPurchasedRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.itemName = itemName;
			request.itemPrice = itemPrice;
			request.levelId = levelId;
            request.hardCurrency = hardCurrency;
            request.coinsAfterBuy = coinsAfterBuy;
            cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ITEM_PURCHASED_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnItemUsed(string itemName, int levelId, int beforeUsingCount) {
		if (IsReady()) {
			ItemUsedRequest request = new ItemUsedRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.itemName = itemName;
			request.levelId = levelId;
			request.beforeUsingCount = beforeUsingCount;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ITEM_USED_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool SetUserPnToken(SetUserPnTokenRequest.PnType pnType, string pnToken) {
		if (IsReady()) {
			SetUserPnTokenRequest request = new SetUserPnTokenRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.pnType = pnType;
			request.pnToken = pnToken;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.SET_USER_PN_TOKEN_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool UpdateUserInfo(string imageUrl, string name, string email, int score, int lives, int softCurrency, int hardCurrency, int energy) {
		if (IsReady()) {
			UpdateUserInfoRequest request = new UpdateUserInfoRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.imageUrl = imageUrl;
			request.name = name;
			request.email = email;
			request.score = score;
			request.lives = lives;
			request.softCurrency = softCurrency;
			request.hardCurrency = hardCurrency;
			request.energy = energy;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.UPDATE_USER_INFO_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool InsertUserBonus(InsertUserBonusRequest.BonusType bonusType, int amount, string description) {
		if (IsReady()) {
			InsertUserBonusRequest request = new InsertUserBonusRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.type = bonusType;
			request.amount = amount;
			request.description = description;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.INSERT_USER_BONUS_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool InsertUserCheat(string description) {
		if (IsReady()) {
			InsertUserCheatRequest request = new InsertUserCheatRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.description = description;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.INSERT_USER_CHEAT_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnQuestCompleted(string questId) {
		if (IsReady()) {
			OnQuestCompletedRequest request = new OnQuestCompletedRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.questId = questId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_QUEST_COMPLETED_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnBuildUpSpeed(string questId, int timeTotal, int timeWhenSpeedUpHappened, int coinsSpent) {
		if (IsReady()) {
			OnBuildUpSpeedRequest request = new OnBuildUpSpeedRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.questId = questId;
			request.timeTotal = timeTotal;
			request.timeWhenSpeedUpHappened = timeWhenSpeedUpHappened;
			request.coinsSpent = coinsSpent;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_BUILD_SPEED_UP_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnUserRateApp() {
		if (IsReady()) {
			OnUserRateAppRequest request = new OnUserRateAppRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_USER_RATE_APP_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnUserInviteFriends() {
		if (IsReady()) {
			OnUserInviteFriendsRequest request = new OnUserInviteFriendsRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_USER_INVITE_FRIENDS_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnUserLivesAction(bool isSend, int amount) {
		if (IsReady()) {
			OnUserLivesActionRequest request = new OnUserLivesActionRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.isSend = isSend;
			request.amount = amount;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_USER_LIVES_ACTION_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnUserLivesReaction() {
		if (IsReady()) {
			OnUserLivesReactionRequest request = new OnUserLivesReactionRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_USER_LIVES_REACTION_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnBuildingCustomized(string buildingId, string skinId) {
		if (IsReady()) {
			OnBuildingCustomizedRequest request = new OnBuildingCustomizedRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.buildingId = buildingId;
			request.skinId = skinId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_BUILDING_CUSTOMIZED_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}

	public bool OnPnReaction(bool pushTriggered, int pushType, int pushMessageId) {
		if (IsReady()) {
			OnPnReactionRequest request = new OnPnReactionRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			request.pushTriggered = pushTriggered;
			request.pushType = pushType;
			request.pushMessageId = pushMessageId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.ON_PN_REACTION_REQUEST, request, null, null, false);
			return true;
		} else {
			return false;
		}
	}
	
	public delegate void OnItemPurchasedWithValidationCallback (bool success, string error);
	/// <summary>
	/// Returns false for non-iOS calls and when there is no session; otherwise the result arrives
	/// later through the callback, once the HTTP request started as a coroutine finishes.
	/// </summary>
	public bool OnItemPurchasedWithValidation(bool isIOS, bool testing, string receipt, string itemName, float itemPrice, int levelId, OnItemPurchasedWithValidationCallback callback) {
		if (IsReady()) {
			if (false == isIOS) {
				log("OnItemPurchasedWithValidation with Android not supported yet!");
				return false;
			}
			
			StartCoroutine(sendItemPurchasedWithValidation(isIOS, testing, receipt, itemName, itemPrice, levelId, callback));
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Posts the purchase as a form over HTTP instead of the socket and waits for the WWW request
	/// to complete before checking its body.
	/// </summary>
	private IEnumerator sendItemPurchasedWithValidation(bool isIOS, bool testing, string receipt, string itemName, float itemPrice, int levelId, OnItemPurchasedWithValidationCallback callback) {
		WWWForm form = new WWWForm();
		form.AddField("user_id", userId);
		form.AddField("receipt", receipt);
		form.AddField("testing", testing ? 1 : 0);
		form.AddField("item_name", itemName);
		// The price is formatted with the invariant culture, so the decimal separator does not
		// depend on the device locale.
		form.AddField("item_price", itemPrice.ToString(CultureInfo.InvariantCulture));
		form.AddField("level_id", levelId);
		
		// For gameId 1 on iOS this yields the base URL followed by "1/item_purchased_ios.php".
		string requestUrl = baseUrl + gameId + "/";
		if (isIOS) {
			requestUrl += "item_purchased_ios.php";
		} else {
			requestUrl += "item_purchased_android.php";
		}
		
		WWW www = new WWW(requestUrl, form.data);
		yield return www;
		
		// Success requires an exact match of the response text, so a body with other spacing or
		// extra fields counts as failure, and the raw text is handed to the callback as the error.
		if (www.text == "{\"success\":1}") {
			callback(true, string.Empty);
		} else {
			callback(false, www.text);
		}
	}

	private void getGameServer() {
		// Setting the next attempt time before sending lets Update retry if no usable answer
		// arrives within the interval; a successful reply resets it to -1, which stops retries.
		getGameServerNextAttemptTime = Time.time + GET_GAME_SERVER_INTERVAL_SECONDS;

		GetGameServerInfoRequest request = new GetGameServerInfoRequest();
		request.gameId = gameId;
		request.clientVersion = clientVersion;
		request.secretKey = secretKey;
		cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.GET_GAME_SERVER_INFO_REQUEST,
		    request,
		    delegate (ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms) {
				GetGameServerInfoResponse response = ProtoBuf.Serializer.Deserialize<GetGameServerInfoResponse>(ms);
				// When an update is required, gameServerIp stays empty, so Update keeps repeating
				// the lookup every interval.
				if (response.updateRequired) {
					log ("GetGameServerInfoResponse: Update required.");
					if (onUpdateRequired != null) {
						onUpdateRequired ();
					}
				} else {
					log ("GetGameServerInfoResponse: " + response.ip + ":" + response.port);

					gameServerIp = response.ip;
					gameServerPort = response.port;
					getGameServerNextAttemptTime = -1.0f;
					// create a new ClientSocket pointing to actual server
					cs = new ClientSocket(gameServerIp, gameServerPort, verboseSocket, onSessionExpired);
					Debug.Log ("cs = new ClientSocket");

					if (-1 == userId) {
						createAccount ();
					} else {
						login ();
					}
				}
			},
			null,
			false);
	}

	/// <summary>
	/// Registers the device id as the social-network user id; on success the returned user id is
	/// saved to PlayerPrefs so later launches log in instead of creating another account.
	/// </summary>
	private void createAccount() {
		CreateAccountRequest request = new CreateAccountRequest();
		request.snType = snType;
		request.snUserId = mobileDeviceId;
		request.clientType = clientType;
		request.clientVersion = clientVersion;
		request.langCode = languageCode;
		cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.CREATE_ACCOUNT_REQUEST,
		    request,
		    delegate (ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms) {
				CreateAccountResponse response = ProtoBuf.Serializer.Deserialize<CreateAccountResponse>(ms);
				if (null != response.loginResponse) {
					log ("CreateAccountResponse: " + response.loginResponse.userId + ", " + response.loginResponse.sessionId);

					userId = response.loginResponse.userId;
					sessionId = response.loginResponse.sessionId;
					PlayerPrefs.SetInt(USER_ID_FIELD_NAME, userId);

					if (loginCallback != null) {
						loginCallback(true, response.loginResponse.level, response.loginResponse.score, response.loginResponse.lives, response.loginResponse.softCurrency, response.loginResponse.hardCurrency, response.loginResponse.energy);
					}
				} else {
					log ("CreateAccountResponse failed: " + response.error);

					if (loginCallback != null) {
						loginCallback(false, 0, 0, 0, 0, 0, 0);
					}
				}
			},
			delegate () {
				// Schedules another attempt 30 seconds later; Update then chooses createAccount or
				// login based on whether userId is still -1.
				loginNextAttemptTime = Time.time + 30.0f;
			},
			false);
	}
	
	/// <summary>
	/// A reply counts as successful only when both userId and sessionId differ from -1.
	/// </summary>
	private void login() {
		LoginRequest request = new LoginRequest();
		request.snType = snType;
		request.snUserId = mobileDeviceId;
		request.clientType = clientType;
		request.clientVersion = clientVersion;
		cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.LOGIN_REQUEST,
			request,
			delegate (ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms) {
				LoginResponse response = ProtoBuf.Serializer.Deserialize<LoginResponse>(ms);
				if (response.userId != -1 && response.sessionId != -1) {
					log ("LoginResponse: " + response.userId + ", " + response.sessionId);

					userId = response.userId;
					sessionId = response.sessionId;

					if (loginCallback != null) {
						loginCallback(true, response.level, response.score, response.lives, response.softCurrency, response.hardCurrency, response.energy);
					}
				} else {
					log ("LoginResponse failed.");
					
					// Clears the saved id so the next Awake reads -1 and creates an account; the
					// userId field in memory is left unchanged.
					PlayerPrefs.SetInt(USER_ID_FIELD_NAME, -1);

					if (loginCallback != null) {
						loginCallback(false, 0, 0, 0, 0, 0, 0);
					}
				}
			},
			delegate () {
				loginNextAttemptTime = Time.time + 30.0f;
			},
			false);
	}
	
	/// <summary>
	/// Passed to each ClientSocket as its expiry handler; it sends the same login request but only
	/// refreshes userId and sessionId and does not invoke loginCallback.
	/// </summary>
	private void onSessionExpired() {
		log ("onSessionExpired");
		
		LoginRequest request = new LoginRequest();
		request.snType = snType;
		request.snUserId = mobileDeviceId;
		request.clientType = clientType;
		request.clientVersion = clientVersion;
		cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.LOGIN_REQUEST,
			request,
			delegate (ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms) {
				LoginResponse response = ProtoBuf.Serializer.Deserialize<LoginResponse>(ms);
				if (response.userId != -1 && response.sessionId != -1) {
					log ("Relogin: " + response.userId + ", " + response.sessionId);
					
					userId = response.userId;
					sessionId = response.sessionId;
				} else {
					log ("Relogin failed.");
				}
			},
			null,
			true);
	}

	/// <summary>
	/// Called from Update once KEEP_ALIVE_INTERVAL_SECONDS have passed since the socket's last
	/// network event.
	/// </summary>
	private void sendKeepAlive() {
		if (IsReady ()) {	
			log ("Send KeepAlive");

			KeepAliveRequest request = new KeepAliveRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.KEEP_ALIVE_REQUEST, request, null, null, false);
		}
	}

	/// <summary>
	/// The logout is sent only when a session exists, but the socket is disconnected in every case.
	/// </summary>
	void OnApplicationQuit() {
		if (IsReady ()) {
			log ("Send Logout");

			LogoutRequest request = new LogoutRequest();
			request.userId = userId;
			request.sessionId = sessionId;
			cs.SendMessage(ProtocolMessagesIds.ProtocolMessagesIdsEnum.LOGOUT_REQUEST, request, null, null, false);
		}
		cs.Disconnect (false);
	}

	/// <summary>
	/// Prefixes each message with the local time and writes nothing unless verbose is set in the
	/// inspector.
	/// </summary>
	private void log(string log) {
		if (verbose) {
			Debug.Log("ServerComm (" + DateTime.Now.ToString() + "): " + log);
		}
    }
}
