/*
 * Collects offline analytics events in packs keyed by session id and keeps them across launches in
 * PlayerPrefs. On construction it loads the stored packs, deletes the stored copy, and re-adds the
 * disconnect event written at the last save. Events logged before login sit under UNAUTH and move
 * to the real session id when TrackOfflineEvents runs, which then tells every pack to send. A
 * resume after more than ten minutes of pause records a disconnect at the pause time and a connect
 * now. Events are dropped while no progress is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine;

public class SessionTracker {

	/// <summary>
	/// Maps each session id to its single pack of pending events.
	/// </summary>
	private Dictionary<string, GameServerOfflineEventsPack> _dict = new Dictionary<string, GameServerOfflineEventsPack>();

	/// <summary>
	/// Millisecond timestamp of the last pause; it stays zero until the first pause, which blocks
	/// the resume check.
	/// </summary>
	private long _pauseTime;

	#region SESSION_HANDLERS

	public SessionTracker()
	{
		ReadEventsFromDisk ();
	}

	/// <summary>
	/// Appends the old session's events after any events already under the new id, then drops the
	/// old key. It does nothing when the old id has no pack.
	/// </summary>
	public void UpdateSessionId(string oldSessionId, string newSessionId)
	{
		if (_dict.ContainsKey (oldSessionId)) 
		{
			if(!_dict.ContainsKey(newSessionId))
			{
				_dict.Add (newSessionId, new GameServerOfflineEventsPack (newSessionId));
			}
			_dict[newSessionId].List.AddRange(_dict[oldSessionId].List);
			_dict.Remove(oldSessionId);
		}
	}

	/// <summary>
	/// Returns while still unauthorized, so nothing is sent before login and UNAUTH events wait for
	/// a real session.
	/// </summary>
	public void TrackOfflineEvents ()
	{
		string currSession = GameServer.Instance.GetCurrentSessionId ();

		if ("UNAUTH".Equals (currSession)) {
			return;
		}
			
		UpdateSessionId ("UNAUTH", currSession);

		foreach (GameServerOfflineEventsPack pack in _dict.Values) {
			pack.SendAll();
		}

	}

	public void OnReadSave ()
	{

	}

	public void OnAppPause ()
	{
		_pauseTime = DateTimeUtils.GetCurrentTimeInMs ();
	}

	public void OnAppResume ()
	{
        // 600000 ms is ten minutes. For example, a pause at 1,000,000 and a resume at 1,700,000
        // add a Disconnect stamped 1,000,000 and a Connect with no custom time, both under the
        // current session.
        if (_pauseTime > 0 && DateTimeUtils.GetCurrentTimeInMs () > _pauseTime + 600000) {
			string currSid = GameServer.Instance.GetCurrentSessionId ();
			bool isOnline = GameServer.Instance.IsOnline ();
			AddEvent (currSid, GameServerOfflineEventType.Disconnect, isOnline, _pauseTime);
			AddEvent (currSid, GameServerOfflineEventType.Connect, isOnline);
		}

	}

	public void OnAppDestroy()
	{
	}

	#endregion

	#region ADD_EVENTS

	public void AddEvent (GameServerOfflineEventType type, Dictionary<string, object> rest = null)
	{
		string currSid = GameServer.Instance.GetCurrentSessionId ();
		bool isOnline = GameServer.Instance.IsOnline ();
		AddEvent (currSid, type, isOnline, 0, rest);
	}

	public void SaveSession()
	{
		SaveEventsToDisk ();
	}

	/// <summary>
	/// Builds the purchase fields: price and currency, internal id, plus external id and status for
	/// a TransactionResult, and the product key with its total coins. For an offer product, the
	/// regular product is looked up by PreviousKey, so bonus_amount_1 is the coin difference, e.g.
	/// 150 against 100 gives 50.
	/// </summary>
	public void AddIAPEvent (GameServerOfflineEventType type, IAPProduct iapProduct, MetaData metaData, int txnStatus = 0)
	{
		var iapController = MonoSingleton<IapController> .Instance;
		var originalProduct = iapProduct.IsOfferProduct ? iapController.ProductsStorage.GetItemByProductKey(iapProduct.PreviousKey) : null;
        
        var rest = new Dictionary<string, object> ();
		rest.Add ("deposit_amount", Convert.ToSingle(metaData.localizedPrice));
		rest.Add ("deposit_currency", metaData.currencyCode);
        rest.Add ("internal_transaction_id", metaData.internalTxnId);
		if (type == GameServerOfflineEventType.TransactionResult) {
            rest.Add ("external_transaction_id", metaData.externalTxnId);
			rest.Add ("transaction_status_id", txnStatus);
		}
		rest.Add ("offer_id", iapProduct.Key);
		int amount = iapProduct.GetTotalCoinsValue();
		rest.Add ("receive_amount_1", amount);
		//bonus amount if offer
		if (iapProduct.IsOfferProduct) 
		{
			int originalAmount = amount - originalProduct.GetTotalCoinsValue();
			rest.Add ("bonus_amount_1", originalAmount);
		}

		// Only the sending step records source, payment method and, for offers, the regular
		// product's price.
		if (type == GameServerOfflineEventType.SendTransaction) {
			rest.Add ("transaction_source_id", 0);
			//original offer price
			if (iapProduct.IsOfferProduct) 
			{
				rest.Add ("original_offer_amount", Convert.ToSingle(originalProduct.GetPrice()));
			}
			rest.Add ("payment_method_id", iapController.PaymentSystem.GetPaymentMethodId());
		}


		AddEvent (type, rest);
	}

	private bool IsProgressLoaded()
	{
		return StorageController.HasInstance && StorageController.Instance.Progress != null;
	}

	/// <summary>
	/// Gets or creates the pack for that session and appends the event there. A customTime of 0
	/// means no explicit time is passed.
	/// </summary>
	private void AddEvent(string sessionId, GameServerOfflineEventType type, bool isOnlineEvent, long customTime = 0, Dictionary<string, object> rest = null)
	{
        if (!IsProgressLoaded()) {
			return;
		}

		if (!_dict.ContainsKey (sessionId)) {
			_dict.Add(sessionId, new GameServerOfflineEventsPack(sessionId));
		}

        _dict [sessionId].AddEvent(type, isOnlineEvent, customTime, rest);
	}

	#endregion

	#region DISK_ACCESS_SERIALIZATION

	/// <summary>
	/// Stores only non-empty packs, plus the current session id and a Disconnect event, so the next
	/// launch can mark where this session broke off.
	/// </summary>
	private void SaveEventsToDisk()
	{
		var a = _dict.Values.Where(x=>!x.IsEmpty) as IEnumerable<GameServerOfflineEventsPack>;
		var dto = new SessionsDTO
		{
			Packs = a.ToList(),
			BreakSid = GameServer.Instance.GetCurrentSessionId(),
			BreakEvent = new GameServerOfflineEvent(GameServerOfflineEventType.Disconnect, GameServer.Instance.IsOnline(), 0)
		};
		string rawData = SerializationUtils.Serialize (dto);
		try{
			// A failed write is only logged, and the packs stay in memory.
			PlayerPrefs.SetString("SESSIONS_HISTORY", rawData);
		}
		catch(Exception e)
		{
			Debug.Log("WRITE SESSIONS TO PREFS EXCEPTION " + e.Message);
		}
	}

	/// <summary>
	/// Puts the saved Disconnect into the pack of the session that was current at save time,
	/// creating that pack if needed; it is skipped when no session id was saved.
	/// </summary>
	private void AddPreviousDisconnectEvent (SessionsDTO sessionDTO)
	{
		string disconnectSid = sessionDTO.BreakSid;

		if (!string.IsNullOrEmpty (disconnectSid)) {
			if (!_dict.ContainsKey (disconnectSid)) {
				_dict.Add(disconnectSid, new GameServerOfflineEventsPack(disconnectSid));
			}
			_dict[disconnectSid].List.Add(sessionDTO.BreakEvent);
		}

	}

	private void ReadEventsFromDisk()
	{
		try{
			string rawData = PlayerPrefs.GetString("SESSIONS_HISTORY");

			if(!string.IsNullOrEmpty(rawData))
			{
				// The key is deleted before parsing, so a payload that fails to deserialize is
				// thrown away rather than failing again on every launch.
				PlayerPrefs.DeleteKey("SESSIONS_HISTORY");
				
				SessionsDTO dto  = SerializationUtils.Deserialize<SessionsDTO>(rawData);
				// A duplicate session id makes Add throw, which the catch below logs only in debug
				// mode, and the later packs and the disconnect event are then not loaded.
				dto.Packs.ForEach(x => _dict.Add(x.SessionId, x));
				AddPreviousDisconnectEvent(dto);
			}
			else{
				Debug.Log("No sessions data stored yet");
			}
		}catch(Exception e)
		{
			if(ResourceManager.GetGeneralSettings().DebugMode)
			{
				Debug.Log("READ SESSIONS FROM PREFS EXCEPTION " + e.Message);
			}
		}
	}



	#endregion
}
