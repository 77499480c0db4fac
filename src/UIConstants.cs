/*
 * Holds the string keys that name windows and popups, plus a reference pixels-per-unit scale. The
 * callers shown here pass identical literals to UIMainController.GetWindow instead of these
 * constants, for example "BuyBooster", "BankPopup", "GameUI" and "GameFUE". Editing a value here
 * therefore leaves those lookups unchanged, and each pair has to be kept equal by hand. The
 * WINDOW_ and POPUP_ prefixes only group the keys.
 */
using System;

public class UIConstants
{
	/// <summary>
	/// Reference scale of 100 pixels per world unit.
	/// </summary>
	public const int REFERENCE_PIXELS_PER_UNIT = 100;

	public const string WINDOW_UI_ROOT = "UIRoot";

	public const string WINDOW_SCENE_LOADING_SCREEN = "SceneLoadingScreen";

	public const string WINDOW_BUNDLES_LOADING_SCREEN = "BundlesLoadingScreen";

	public const string WINDOW_START_SCREEN = "StartScreen";

	/// <summary>
	/// Must equal the literal CheckForFUE uses to open the FUE window.
	/// </summary>
	public const string WINDOW_GAME_FUE = "GameFUE";

	public const string WINDOW_GAME_INFO = "GameInfo";

	public const string WINDOW_QUIT_GAME = "QuitGame";

	/// <summary>
	/// Must equal the literal DefaultTaskWindowBehaviour uses to find UIGameWindow when it restores
	/// the HUD.
	/// </summary>
	public const string WINDOW_GAME_UI = "GameUI";

	public const string WINDOW_MAIN_MENU_PANEL = "MainMenuPanel";

	public const string WINDOW_JOURNAL = "Journal";

	public const string WINDOW_MAGICBOX = "MagicBox";

	public const string WINDOW_STARTMATCH3 = "Match3StartWindow";

	public const string WINDOW_CHARACTER_DIALOGUE = "CharacterDialogue";

	public const string WINDOW_CUSTOMIZE_BUILDING = "CustomizeBuilding";

	/// <summary>
	/// The Obsolete error flag is true, so any reference to this constant fails to compile. Callers
	/// must use WINDOW_TASK_FOR_LEVEL_ADVANCED.
	/// </summary>
	[Obsolete("Use WINDOW_TASK_FOR_LEVEL_ADVANCED instead", true)]
	public const string WINDOW_TASK_FOR_LEVEL = "TasksForLevel";

	/// <summary>
	/// Task lists for both normal and sequence levels are shown by a single window class, which
	/// switches mode through OpenWindow or OpenWindowSequence.
	/// </summary>
	public const string WINDOW_TASK_FOR_LEVEL_ADVANCED = "TasksForLevelAdvanced";

	public const string WINDOW_TASK_PANEL = "TaskPanel";

	public const string WINDOW_COMPLETE_LEVEL = "LevelComplete";

	public const string WINDOW_NOT_ENOUGH_KEYS = "NotEnoughKeys";

	public const string WINDOW_OUT_OF_MOVES = "OutOfMoves";

	public const string WINDOW_LIZARD_RUN_AWAY = "LizardRunAway";

	public const string WINDOW_TIME_UP = "TimeUp";

	public const string WINDOW_QUIT_MATCH3 = "QuitMatch3PopUp";

	public const string WINDOW_TRY_LEVEL_AGAIN = "TryLevelAgain";

	/// <summary>
	/// Must equal the literal UIBuyBoostersPanel passes to GetWindow, since that code does not read
	/// this constant.
	/// </summary>
	public const string WINDOW_BUY_BOOSTER = "BuyBooster";

	public const string WINDOW_SETTINGS = "Settings";

	public const string WINDOW_BOOSTER_UNLOCKED = "BoosterUnlocked";

	public const string WINDOW_FACEBOOK_BACKGROUND = "BackForFb";

	public const string WINDOW_WAIT_BACKGROUND = "WaitBackground";

	public const string WINDOW_PET_REWARD = "PetRewardPopup";

	/// <summary>
	/// The same compile error applies here. Sequence-level tasks go through the advanced window's
	/// sequence mode.
	/// </summary>
	[Obsolete("Use WINDOW_TASK_FOR_LEVEL_ADVANCED instead", true)]
	public const string WINDOW_TASK_FOR_SEQ_LEVEL = "SeqLevelTasks";

	public const string WINDOW_COMPLETE_SEQUENCE = "SequenceComplete";

	public const string WINDOW_COMPLETE_SEQ_LEVEL = "SeqLevelComplete";

	public const string WINDOW_OUT_OF_MOVES_SEQ_LEVEL = "SeqLevelOutOfMoves";

	public const string WINDOW_TIME_UP_SEQ_LEVEL = "SeqLevelTimeUp";

	public const string WINDOW_TRY_SEQUENCE_AGAIN = "TrySequenceAgain";

	public const string POPUP_DEFAULT = "DefaultPopup";

	public const string POPUP_SPEED_UP = "SpeedUpPopup";

	/// <summary>
	/// Must equal the literal ShowBankPopup uses.
	/// </summary>
	public const string POPUP_BANK = "BankPopup";

	public const string POPUP_USER_INPUT = "UserInput";

	public const string POPUP_LIVES = "LivesPopup";

	public const string POPUP_MORE_LIVES = "GetMoreLives";

	public const string POPUP_SEND_LIVES = "SendLivesPopup";

	public const string POPUP_ASK_LIVES = "AskLivesPopup";

	public const string POPUP_INVITE = "InvitePopup";

	public const string POPUP_FB_LOGIN = "FacebookSignIn";

	public const string POPUP_REQUESTS = "LivesInboxPopup";

	public const string POPUP_LIVES_FULL = "LivesFullPopup";

	public const string POPUP_RECEIVE_KEYS = "ReceiveKeys";

	public const string POPUP_LOST_CONNECTION = "LostConnection";

	public const string POPUP_CHANGE_SKIN = "ChangeSkin";

	public const string POPUP_GET_FB_ID = "CopyId";

	public const string POPUP_FUE = "FUE";

	public const string POPUP_SAVES_RESOLVER = "SavesResolverWindow";

	public const string POPUP_MATCH3_ALICE = "Match3Alice";

	public const string POPUP_RATE_US = "RateUs";

	public const string POPUP_FOLLOW_US = "FollowUs";

	public const string POPUP_RECOMMENDED_UPDATED = "RecommendedUpdate";

	public const string POPUP_FORCED_UPDATED = "ForcedUpdate";

	public const string POPUP_INVITE_FRIENDS = "InviteFriends";

	public const string POPUP_THANKS_FOR_PURCHASE = "ThankForPurchase";

	public const string POPUP_DAILY_CHALLENGES = "DailyChallengesPopup";

	public const string POPUP_CHALLENGE_PROGRESS = "ChallengeProgressPopup";

	public const string POPUP_REWARDED_VIDEO = "RewardedVideo";

	public const string POPUP_FB_LOGIN_REQUIRED = "FBLoginRequired";

	public const string POPUP_MATCH3_POPUPS_ROOT = "Match3PopupsRoot";

	public const string POPUP_RESOLVE_CONFIRMATION = "ResolveConfirmation";

	public const string POPUP_REWARD_RECEIVED = "RewardReceived";

	public const string POPUP_GAME_UPDATED = "GameUpdated";
}
