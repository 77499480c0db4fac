/*
 * Fallback account that uses the device's unique identifier as both id and token and keeps the
 * base Device auth type.
 */
using UnityEngine;

public class DefaultUserAccount : UserAccount
{
	public override string GetId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public override string GetToken()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
