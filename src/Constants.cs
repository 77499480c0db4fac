/// <summary>
/// Groups compile-time strings and numbers shared across the game: resource folder paths, asset
/// bundle paths and names, file extensions, localization sheet names and service keys, player-prefs
/// keys, UI audio clip names, analytics item names (some with a {0} format slot) and session timing
/// values. GetKeyGameId and GetKeyGameToken read the environment from the general settings on each
/// call. They return a staging-prefixed key, a production-prefixed key, or the plain key for any
/// other environment, which keeps each environment's values under separate keys.
/// </summary>
public static class Constants
{
    // paths to files and folders
    public const string PATH_TO_ACTIONS = "Actions";
    public const string PATH_TO_DIALOGUE_GAME_OBJECTS = "DialogueGO";
    public const string PATH_TO_DIALOGUE_SPRITES = "DialogueSprites";
    public const string PATH_TO_DIALOGUE_PREFABS = "DialoguePrefabs";
    public const string PATH_TO_FUE_PREFABS = "FUEPrefabs";
    public const string PATH_TO_MAIL_ICONS = "MailIcons";
    public const string PATH_TO_MAIL_WINDOWS = "MailWindows";
    public const string PATH_TO_MAIL_SPRITES = "MailSprites";
    public const string PATH_TO_UI_REWARD_PREFABS = "RewardPrefabs";
    public const string PATH_TO_UI_PET_REWARD_PREFABS = "PetRewardPrefabs";
    public const string PATH_TO_CUSTOMIZATION_SPRITES = "Customization";
    public const string PATH_TO_QUEST_ICONS = "UI/QuestIcons";
    public const string PATH_TO_STORY_PHOTOS = "StoryPhotos";
    public const string PATH_TO_JOURNAL_FRIENDS = "JournalFriends";
    public const string PATH_TO_HISTORICAL_PHOTOS = "HistoricalPhotos";
    public const string PATH_TO_TEXT_STYLES = "TextStyles";
    public const string PATH_TO_TEXT_STYLES_TEMPLATES = "TextStyles/StylesTemplates";
    public const string PATH_TO_UI_AUDIO_CLIPS = "Audio/UI";
    public const string PATH_TO_UI_BOOSTERS = "UI/Match3/Boosters/";
    public const string PATH_TO_CHARACTER_FOLDER = "Characters";
    public const string PATH_TO_NAVIGATIONPATH = "Waypoints";
    public const string PATH_TO_WARDROPE_SKINS = "CharacterSkins";
    public const string PATH_TO_LANGUAGE_ICONS = "LanguageIcons";
    public const string PATH_TO_PETS_IMAGE = "Pets";
    public const string PATH_TO_MY_SHOP_IMAGE = "Customization/MyShop";
    public const string PATH_TO_BANK_ASSETS = "UI/BankSprites/";
    public const string PATH_TO_PROGRESS_FIXES = "ProgressFixes";
    public const string PATH_TO_MATCH3_AUDIO_RESOURCES = "Audio/Match3";
    public const string PATH_TO_FONT_TEXTURE_LOADER_ASSET = "FontTextureLoader";

    public const string PATH_TO_LOCATION_BUNDLES = "Assets/Prefabs/Locations/";
    public const string PATH_TO_RESOURCES_BUNDLES = "Assets/Prefabs/ResBundles";
    public const string PATH_TO_SETTINGS_BUNDLES = "Assets/SettingsBundles";
    public const string PATH_TO_LOCATION_CHARACTERS_BUNDLES = "Assets/Prefabs/CharacterBundles/LocationCharacters/";

    // files extentions
    public const string FILE_EXTENSION_PNG = "png";
    public const string FILE_EXTENSION_PREFAB = "prefab";
    public const string FILE_EXTENSION_XML = "xml";

    public const string COMMON_RESOURCES_BUNDLE_NAME = "commonresources";
    public const string COMMON_SETTINGS_BUNDLE_NAME = "settings";
    public const string COMMON_UI_BUNDLE_NAME = "uibundle";
    public const string COMMON_AUDIO_BUNLDE_NAME = "audioresources";
    public const string COMMON_FONTS_BUNDLE_NAME = "fonts";
    public const string COMMON_LOCATION_BUNDLE_NAME = "location_all";

    public const string FILE_PATH_MAILS = "mails";

    // Localization
    public const string LOCALIZATION_SHEET_COMMON = "Common";
    public const string LOCALIZATION_SHEET_QUESTS = "Quests";
    public const string LOCALIZATION_SHEET_DIALOGUES = "Dialogues";
    public const string LOCALIZATION_SHEET_MAILS = "Mails";
    public const string LOCALIZATION_SHEET_JOURNAL = "Journal";
    public const string LOCALIZATION_SHEET_NOTIFICATIONS = "Notifications";
    public const string LOCALIZATION_SHEET_PHRASES = "Phrases";
    public const string LOCALIZATION_SHEET_BUILDINGS = "Buildings";
    public const string LOCALIZATION_SHEET_MATCH3 = "Match3";
    public const string LOCALIZATION_SHEET_FACEBOOK = "Facebook";
    public const string LOCALIZATION_SHEET_FUE = "FUE";
    public const string LOCALIZATION_SHEET_SPECIAL_OFFERS = "SpecialOffers";
    public const string LOCALIZATION_SHEET_PREDEFINED = "Predefined";

    public const string LOCALIZATION_SERVICE_KEY_PLURAL_FORMS = "plural_forms";
    public const string LOCALIZATION_SERVICE_KEY_INPUT_FILTER = "input_filter";
    public const string LATIN_INPUT_FILTER = "latin";

    public const string BUILDINGS_ROOT_GAMEOBJECT_NAME = "Locations";

    public const int CELL_SIZE_HISTORICAL_PHOTO = 128;

    public const float BUILDING_START_PRESS_DURATION = 0.25f;
    public const float BUILDING_END_PRESS_DURATION = 1.15f;

    public const string PLAYER_PREFS_MUTE_MUSIC = "PlayerPrefs.MuteMusic";
    public const string PLAYER_PREFS_MUTE_SOUND = "PlayerPrefs.MuteSound";

    public const string USER_INPUT_NAME = "name";

    #region SOCIAL LINKS

    public const string LINK_RATE_US_GOOGLE_PLAY = "https://play.google.com/store/apps/details?id=com.example.familyyards";
    public const string LINK_RATE_US_APP_STORE = "https://itunes.apple.com/us/app/id0000000000";
    public const string LINK_FACEBOOK = "https://www.facebook.com/ExamplePage/";
    public const string FACEBOOK_GROUP_ID = "FACEBOOK_GROUP_ID_PLACEHOLDER";
    public const string LINK_YOUTUBE = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/";
    public const string LINK_INSTAGRAM = "https://www.instagram.com/example_account/";
    public const string LINK_TWITTER = "https://twitter.com/ExampleAccount/";

    public const string LINK_PRIVACY_POLICY = "http://studio.example/privacy";

    public const string LINK_TERMS_OF_CONDITIONS = "http://studio.example/terms";

    #endregion

    public const string MAIL_ISSUE_REPORT = "support@studio.example";

    public const string UI_AUDIO_CLIP_NAME_TASK = "ui_task";
    public const string UI_AUDIO_CLIP_NAME_GET_TASK = "ui_task_get";

    #region ANALYTICS

    public const string ANALYTICS_ITEM_POWER_UP = "Booster.{0}";
    public const string ANALYTICS_ITEM_LIVES_REFILL = "LivesRefill";
    public const string ANALYTICS_ITEM_TURNS_REFILL = "TurnsRefill.{0}";
    public const string ANALYTICS_ITEM_LIGHTNING = "Lightning";
    public const string ANALYTICS_ITEM_RETURN_LIZARD = "ReturnLizard";
    public const string ANALYTICS_ITEM_SPECIAL_OFFER = "SpecialOffer.{0}";

    #endregion

    public const string QUEST_CHAPTER_TRAINING = "training";

    public const string FB_REQUEST_DATA_INVITE = "inv";

    public const string PP = "PP_PLACEHOLDER";

    public static string GetKeyGameId()
    {
        switch (ResourceManager.GetGeneralSettings().environment)
        {
            case GeneralSettings.Environment.Staging:
                return "s_game_id";
            case GeneralSettings.Environment.Production:
                return "p_game_id";
            default:
                return "game_id";
        }
    }

    public static string GetKeyGameToken()
    {
        switch (ResourceManager.GetGeneralSettings().environment)
        {
            case GeneralSettings.Environment.Staging:
                return "s_game_token";
            case GeneralSettings.Environment.Production:
                return "p_game_token";
            default:
                return "game_token";
        }
    }

    public const string UNAUTHORIZED_SESSION = "UNAUTH";
    public const long SESSION_DISCONNECT_TIME = 600000; //10 min for production
    public const float LOGIN_TIMEOUT = 7f;
    public const string SESSIONS_HISTORY_KEY = "SESSIONS_HISTORY";
}
