/*
 * Decides whether the local save or the server save wins, either at start, on a detected mismatch,
 * or when another account conflicts with the current one. Each public entry wraps the account, the
 * callback and a resolver behaviour in a case object and passes it to ResolveSaveConflict. That
 * method loads the server save and then either settles the case automatically or opens a popup
 * whose choice feeds back into OnConflictResolved. Resolution uploads the local save or stores the
 * server save locally. Outside the GameStart scene it reloads the garden before the callback runs.
 * CurrentResolveStatus carries progress across these asynchronous steps.
 */
using System;
using Assets.Scripts.Server;
using SimpleJSON;

public class SavesConflictResolver
{
	/// <summary>
	/// The start behaviour is shared by both save conflicts and account conflicts at start.
	/// </summary>
	private BaseResolverBehaviour _onLoginResolver = new OnStartResolverBehaviour();

	private BaseResolverBehaviour _onMismatchResolver = new OnMismatchResolverBehaviour();

	public ResolveStatus CurrentResolveStatus { get; private set; }

	public void ResolveSaveConflictOnStart(GameServerAccount userAccount, Action<ResolveResult> callback)
	{
		var conflictCase = new ConflictCase
		{
			account = userAccount,
			callback = callback,
			behaviour = _onLoginResolver
		};

		ResolveSaveConflict(conflictCase);
	}

	public void ResolveSaveConflictOnMismatch(GameServerAccount userAccount, Action<ResolveResult> callback)
	{
		var conflictCase = new ConflictCase
		{
			account = userAccount,
			callback = callback,
			behaviour = _onMismatchResolver
		};

		ResolveSaveConflict(conflictCase);
	}

	public void ResolveAccountConflictOnStart(GameServerAccount userAccount, GameServerAccount conflictAccount, string reason, Action<ResolveResult> callback)
	{
		var accountConflictCase = new AccountsConflictCase
		{
			account = userAccount,
			callback = callback,
			behaviour = _onLoginResolver,
			conflictAccount = conflictAccount,
			reason = reason
		};

		ResolveSaveConflict(accountConflictCase);
	}

	private void ResolveSaveConflict(ConflictCase cc)
	{
		// In the GameStart scene a request is dropped unless the status is NotNeeded. A second
		// request during or after a resolution is ignored, and its callback never runs.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameStart" &&
			CurrentResolveStatus != ResolveStatus.NotNeeded)
		{
			return;
		}

		// The status is set before the asynchronous load so that the guard above sees it for
		// requests that arrive in the meantime.
		CurrentResolveStatus = cc.behaviour.GetResolvingStatus();

		GameServer.Instance.LoadSave(cc.GetSyncAccount(), serverSave => {
			// The local saves are read when the server response arrives, not when the request is
			// made.
			cc.localState = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();
			cc.serverSave = serverSave;

			// The checks run in order. A failed load or a server save with no state keeps the
			// local save. A missing local save takes the server save unless IgnoreServerSave is
			// set. Matching data only auto-resolves when the behaviour allows it. Anything else
			// asks the player.
			if (serverSave.error)
			{
				OnConflictResolved(cc, ResolveResult.KeepLocalSaves);
			}
			else if (serverSave.state == null)
			{
				OnConflictResolved(cc, ResolveResult.KeepLocalSaves);
			}
			else if (cc.localState == null)
			{
				// After a reset (IgnoreServerSave) the game starts fresh and its save replaces the server's.
				OnConflictResolved(cc, MonoSingleton<Server>.Instance.IgnoreServerSave ? ResolveResult.KeepLocalSaves : ResolveResult.GetServerSaves);
			}
			else if (cc.behaviour.GetAutoMergeBehaviour() == AutoMergeBehaviour.KeepLocalSaves && IsSavesMainDataMatch(cc.localState, serverSave.state))
			{
				OnConflictResolved(cc, ResolveResult.KeepLocalSaves);
			}
			else
			{
				ShowResolvePopup(cc);
			}
		});
	}

	private void OnConflictResolved(ConflictCase cc, ResolveResult result)
	{
		// Account cases are handled separately, because they date the conflicting account and link
		// or switch accounts instead of uploading.
		var accountConflictCase = cc as AccountsConflictCase;

		// separate logic for two cases
		if (accountConflictCase != null)
		{
			OnAccountConflictResolved(accountConflictCase, result);
			return;
		}
		CurrentResolveStatus = ResolveStatus.Resolved;

		// Fix save date
		if (!cc.serverSave.error)
		{
			// With a server state the date comes from date, otherwise from ts.
			cc.account.SaveDate = (cc.serverSave.state != null) ? cc.serverSave.date : cc.serverSave.ts;
		}

		if (result == ResolveResult.KeepLocalSaves)
		{
			// The upload is skipped when there is no local state or when the server load failed,
			// but the callback still runs.
			if (cc.localState != null && !cc.serverSave.error)
				GameServer.Instance.UploadSave(cc.account, cc.localState);
			cc.callback(ResolveResult.KeepLocalSaves);
		}
		else
		{
			GlobalStorageController.Instance.LocalStorage.SaveUserProgress(cc.serverSave.state);

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "GameStart")
			{
				// The callback is set before LoadGarden so that it fires only once the garden has
				// loaded with the new progress.
				GameController.Instance.OnGardenLoaded = () => cc.callback(ResolveResult.GetServerSaves);

				SceneLoader.Instance.LoadGarden();
				GameController.Instance.Reset();
			}
			else
			{
				cc.callback(ResolveResult.GetServerSaves);
			}
		}
	}

	private void OnAccountConflictResolved(AccountsConflictCase acc, ResolveResult result)
	{
		CurrentResolveStatus = ResolveStatus.Resolved;

		// Fix save date
		if (!acc.serverSave.error)
		{
			acc.conflictAccount.SaveDate = (acc.serverSave.state != null) ? acc.serverSave.date : acc.serverSave.ts;
		}

		if (result == ResolveResult.KeepLocalSaves)
		{
			// Keeping local links the conflicting account's service using the given reason.
			// Choosing the server switches to that account before storing its state.
			GameServer.Instance.LinkService(acc.conflictAccount, acc.reason);
			acc.callback(ResolveResult.KeepLocalSaves);
		}
		else
		{
			GameServer.Instance.ChangeAccount(acc.conflictAccount);
			GlobalStorageController.Instance.LocalStorage.SaveUserProgress(acc.serverSave.state);

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "GameStart")
			{
				GameController.Instance.OnGardenLoaded = () => acc.callback(ResolveResult.GetServerSaves);

				SceneLoader.Instance.LoadGarden();
				GameController.Instance.Reset();
			}
			else
				acc.callback(ResolveResult.GetServerSaves);
		}
	}

	private bool IsSavesMainDataMatch(JSONClass localSaves, JSONClass serverSaves)
	{
		int serverLevel = serverSaves["Progress"]["Match3Level"].AsInt;
		int localLevel = localSaves["Progress"]["Match3Level"].AsInt;
		int serverCoins = serverSaves["Progress"]["Coins"].AsInt;
		int clientCoins = localSaves["Progress"]["Coins"].AsInt;

		// Only level and coins are compared. For example, local 12/300 against server 12/300
		// matches, while 12/301 goes to the popup.
		return serverLevel == localLevel && serverCoins == clientCoins;
	}

	private SavesMainData GetSaveMainData(JSONClass saves)
	{
		return new SavesMainData { level = saves["Progress"]["Match3Level"].AsInt, coins = saves["Progress"]["Coins"].AsInt };
	}

	private void ShowResolvePopup(ConflictCase cc)
	{
		if (AnalyticsController.HasInstance)
		{
			AnalyticsController.Instance.TrackSynchronizationDisplayed(cc.behaviour.IsMismatchBehaviour());
		}

		SavesMainData localMainData = GetSaveMainData(cc.localState);
		SavesMainData serverMainData = GetSaveMainData(cc.serverSave.state);

		UISavesResolver resolver = UIMainController.Instance.GetWindow<UISavesResolver>("SavesResolverWindow");
		resolver.OpenWindow();
		resolver.SetMainData(localMainData, serverMainData);
		// The flag is true only for non-mismatch behaviours while Facebook is logged in.
		resolver.SetType(cc.behaviour, !cc.behaviour.IsMismatchBehaviour() && FacebookActions.IsFacebookLoggedIn());
		resolver.BringToTheForeground();
		resolver.SelectCallBack = stayCurrentSaves =>
		{
			// True keeps the local save. The resolution runs first. The analytics then receive the
			// discarded save's data first and the kept save's data second.
			OnConflictResolved(cc, stayCurrentSaves ? ResolveResult.KeepLocalSaves : ResolveResult.GetServerSaves);

			if (AnalyticsController.HasInstance)
			{
				if (!stayCurrentSaves)
					AnalyticsController.Instance.TrackSynchromizationResult(
						cc.behaviour.IsMismatchBehaviour(),
						localMainData,
						serverMainData);
				else
					AnalyticsController.Instance.TrackSynchromizationResult(
						cc.behaviour.IsMismatchBehaviour(),
						serverMainData,
						localMainData);
			}
		};
	}
}
