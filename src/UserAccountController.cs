/*
 * Lazily created singleton that picks the first active account from a fixed priority list of
 * Facebook, social services, then device, and caches its id and token. The getters return those
 * cached values, so callers must call UpdateUserAccount after a login or logout to see the change.
 */
using System;
using UnityEngine;

public class UserAccountController
{
	public UserAccountController()
	{
		// The order sets priority. DefaultUserAccount keeps the base IsActive, which returns true,
		// so it is chosen when neither account before it is active.
		this._accounts = new UserAccount[]
		{
			new FacebookUserAccount(),
			new SocialServicesUserAccount(),
			new DefaultUserAccount()
		};
		this.UpdateUserAccount();
	}

	public static UserAccountController Instance
	{
		get
		{
			if (UserAccountController._instance == null)
			{
				UserAccountController._instance = new UserAccountController();
			}
			return UserAccountController._instance;
		}
	}

	public UserAccount GetActualUserAccount()
	{
		return this._currentAccount;
	}

	public string GetActualUserId()
	{
		return this._currentId;
	}

	public string GetActualUserToken()
	{
		return this._currentToken;
	}

	public string GetServerAuthType()
	{
		return this._currentAccount.GetServerAuthType();
	}

	public bool UpdateUserAccount()
	{
		UserAccount previousAccount = this._currentAccount;
		this._currentAccount = this.GetActualAccount();
		this._currentId = this._currentAccount.GetId();
		this._currentToken = this._currentAccount.GetToken();
		// Compared by reference against the fixed instances in _accounts, so a new token for the
		// same account still returns false. The change is logged only in debug mode.
		bool accountChanged = previousAccount != this._currentAccount;
		if (accountChanged && ResourceManager.GetGeneralSettings().DebugMode)
		{
			if (previousAccount != null)
			{
				Debug.LogWarningFormat("Account changed (from {0} to {1}); Current id now = {2}", new object[]
				{
					previousAccount.GetType(),
					this._currentAccount.GetType(),
					this._currentId
				});
			}
			else
			{
				Debug.LogWarningFormat("Account entered: {0}; Current id now = {1}", new object[]
				{
					this._currentAccount.GetType(),
					this._currentId
				});
			}
		}
		return accountChanged;
	}

	private UserAccount GetActualAccount()
	{
		for (int i = 0; i < this._accounts.Length; i++)
		{
			if (this._accounts[i].IsActive())
			{
				return this._accounts[i];
			}
		}
		throw new Exception();
	}

	private static UserAccountController _instance;

	private string _currentId;

	private string _currentToken;

	private UserAccount _currentAccount;

	private UserAccount[] _accounts;
}
