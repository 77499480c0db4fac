/// <summary>
/// Collects the event names, parameter keys, numeric codes and weighting factors that analytics
/// code shares, plus one lookup that turns a color block level into a weight. Everything is a
/// compile-time constant except the private weight table, which is reached only through
/// GetStatsMissingColorBlock.
/// </summary>
public static class AnalyticsConstants
{
//AppsFlyer Levels
    public const string AF_LEVEL_ACHIEVED = "af_level_achieved";
    public const string AF_LEVEL = "af_level";

    //AppsFlyer Purchases
    public const string AF_PURCHASE = "af_purchase";
    public const string AF_REVENUE = "af_revenue";
    public const string AF_CONTENT_ID = "af_content_id";
    public const string AF_CURRENCY = "af_currency";
    public const string AF_QUANTITY = "af_quantity";
    public const string AF_VALIDATED = "af_validated";
    public const string AF_RECEIPT_ID = "af_receipt_id";
    public const string AF_ORDER_ID = "af_order_id";

	//Stats coef
	public const float STATS_NEAR_WIN_MAX_COEF = 3f;
	public const float STATS_MISSING_FRUIT_COEF = 0.3f;
	public const float STATS_MISSING_NUT_COEF = 1f;
	public const float STATS_MISSING_PHOTO_COEF = 0.5f;
	public const float STATS_MISSING_GROUND_COINS_COEF = 1f;
	public const float STATS_MISSING_HONEY_COEF = 1f;
	public const float STATS_MISSING_LIZARD_COEF = 1f;
	public const float STATS_MISSING_JAM_COEF = 3f;
	public const float STATS_MISSING_LADYBUG_COEF = 1f;
	/// <summary>
	/// Index 0 holds the weight for level 1, so levels 1 to 4 map to 1, 2, 3 and 3.
	/// </summary>
	private static float[] _statsMissingColorBlock = new float[] {1f, 2f, 3f, 3f};

	//Gameanalytics tracking target
	public const int GS_TRACKING_TARGET_SECONDS_1 = 300;
	public const int GS_TRACKING_TARGET_SECONDS_2 = 600;
	
	/// <summary>
	/// Evaluates to 900, fifteen times sixty.
	/// </summary>
	public const int SESSION_BREAK_TIME = 15 * 60;

	//DevToDev events
	public const string DTD_EVENT_SYNC_LOWER_LVL_SELECTED = "Sync lower level selected";
	public const string DTD_EVENT_SYNC_HIGHER_LVL_SELECTED = "Sync higher level selected";
	public const string DTD_EVENT_SYNC_LOWER_COINS_SELECTED = "Sync lower coins selected";
	public const string DTD_EVENT_SYNC_HIGHER_COINS_SELECTED = "Sync higher coins selected";
	public const string DTD_EVENT_MISMATCH_LOWER_LVL_SELECTED = "Mismatch lower level selected";
	public const string DTD_EVENT_MISMATCH_HIGHER_LVL_SELECTED = "Mismatch higher level selected";
	public const string DTD_EVENT_MISMATCH_LOWER_COINS_SELECTED = "Mismatch lower coins selected";
	public const string DTD_EVENT_MISMATCH_HIGHER_COINS_SELECTED = "Mismatch higher coins selected";
	public const string DTD_EVENT_GOLD_BALANCE = "Gold Balance";
	public const string DTD_EVENT_GOLD_SPENT = "Gold Spent";
	public const string DTD_EVENT_VIDEO_ENGAGED_USERS = "Video Engaged Users";
	public const string DTD_EVENT_INVITE_FRIENDS_SENT = "InviteFriendsSent";
  
  //GameAnalytics events
	public const string GS_OFFLINE_EVENT_CONNECT = "CONNECT";
	public const string GS_OFFLINE_EVENT_SET_LEVEL = "SET_LEVEL";
	public const string GS_OFFLINE_EVENT_DISCONNECT = "DISCONNECT";
	public const string GS_OFFLINE_EVENT_SEND_TRANSACTION = "SEND_TRANSACTION";
	public const string GS_OFFLINE_EVENT_TRANSACTION_RESULT = "TRANSACTION_RESULT";

	//DevToDev params
	public const string DTD_PARAM_COINS = "Coins";
	public const string DTD_PARAM_VIEWS = "Views";
	public const string DTD_PARAM_DATE = "Date";
	public const string DTD_PARAM_TYPE = " Type";
	public const string DTD_PARAM_AMOUNT = "Amount";
	public const string DTD_PARAM_ALL = "All";
	public const string DTD_CURRENCY_NAME_COINS = "Coins";

	/// <summary>
	/// Values naming what a purchase was for.
	/// </summary>
	public const string DTD_PURCHASE_TYPE_REFILL_OF_LIVES = "RefillOfLives";
	public const string DTD_PURCHASE_TYPE_CONINUE_PLAYING = "ContinuePlaying";
	public const string DTD_PURCHASE_TYPE_BOOSTS = "Boosts";

	/// <summary>
	/// Values naming where an invite was sent from.
	/// </summary>
	public const string DTD_INVITE_TYPE_MAIN_SCENE = "MainScene";
	public const string DTD_INVITE_TYPE_REMINDER_BETWEEN_LEVELS ="ReminderBetweenLevels";
	public const string DTD_INVITE_TYPE_REWARD = "Reward";
	public const string DTD_INVITE_TYPE_REMINDER_LIVES_POPUP = "ReminderLivesPopup";

    //GameAnalytics Payment receipt params
	
	public const string GS_PARAM_DEPOSIT_AMOUNT = "deposit_amount";
	public const string GS_PARAM_DEPOSIT_CURRENCY = "deposit_currency";
	public const string GS_PARAM_INTERNAL_TXN_ID = "internal_transaction_id";
	public const string GS_PARAM_OFFER_ID = "offer_id";
	public const string GS_PARAM_OFFER_POSITION = "offer_position";
	public const string GS_PARAM_OFFER_SEGMENT_ID = "offer_segment_id";
	public const string GS_PARAM_RECEIVE_COINS_AMOUNT = "receive_amount_1";
	public const string GS_PARAM_BONUS_COINS_AMOUNT = "bonus_amount_1";
	public const string GS_PARAM_TXN_SOURCE_ID = "transaction_source_id";
	public const string GS_PARAM_ORIGINAL_OFFER_AMOUNT = "original_offer_amount";
	public const string GS_PARAM_EXTERNAL_TXN_ID = "external_transaction_id";
	public const string GS_PARAM_TXN_STATUS_ID = "transaction_status_id";
	public const string GS_PARAM_PAID_TAX_AMOUNT = "paid_tax_amount";
	public const string GS_PARAM_PAYMENT_METHO_ID = "payment_method_id";
	
	/// <summary>
	/// Numeric codes for transaction source, status and payment method. Statuses run from 1 to 5,
	/// and each code is distinct within its group.
	/// </summary>
	public const int GS_REGULAR_TXN_SOURCE = 0;
	public const int GS_TXN_STATUS_AUTHORIZED = 1;
	public const int GS_TXN_STATUS_REFUSED = 2;
	public const int GS_TXN_STATUS_CANCELED = 3;
	public const int GS_TXN_STATUS_PENDING = 4;
	public const int GS_TXN_STATUS_ERROR = 5;
	public const int GS_PAYMENT_METHOD_FACEBOOK = 1;
	public const int GS_PAYMENT_METHOD_GOOGLE_PLAY = 9;
	public const int GS_PAYMENT_METHOD_APP_STORE = 10;
    
    //*******************

	public static float GetStatsMissingColorBlock (int colorBlockLevel) {
		if (colorBlockLevel > 0 && colorBlockLevel <= _statsMissingColorBlock.Length) {
			return _statsMissingColorBlock[colorBlockLevel - 1];
		}
		return 0;
	}

}
