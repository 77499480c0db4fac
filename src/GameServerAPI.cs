/*
 * Sends requests to the game server's v2 endpoints as coroutines and turns each reply into a
 * GameServerResponse for the request's callback. POST bodies come from a JSONObject or, in the
 * generic form, from an object serialized by LitJson. A missing body becomes "{}", and only a
 * present body is signed with an X-Signature HMAC of the server key. An Authorization header is
 * added when an account or credentials object is passed, built for the chosen auth type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EncryptStringSample;
using SimpleJSON;
using UnityEngine;

public class GameServerAPI : MonoSingleton<GameServerAPI>
{
	public void Post(GameServerPostRequest gsRequest, GameServerAccount authAccount = null, GameServerAuthType authType = GameServerAuthType.Session)
	{
		StartCoroutine(PostCoroutine(gsRequest, authAccount, authType));
	}

	public void Get(GameServerGetRequest gsRequest)
	{
		StartCoroutine(GetCoroutine(gsRequest));
	}

	public void Post<T>(GameServerPostRequest<T> gsRequest, IGameServerCredentials credentials = null, GameServerAuthType authType = GameServerAuthType.Session)
	{
		StartCoroutine(PostCoroutine(gsRequest, credentials, authType));
	}

	private IEnumerator PostCoroutine(GameServerPostRequest gsRequest, GameServerAccount authAccount, GameServerAuthType authType = GameServerAuthType.Session)
	{
		string url = ConstantsNetwork.GetBaseURL() + "v2/" + gsRequest.path;
		byte[] body = System.Text.Encoding.UTF8.GetBytes((gsRequest.postData != null) ? gsRequest.postData.ToString() : "{}");
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (authAccount != null)
		{
			headers.Add("Authorization", authAccount.GetAuthorizationString(authType));
		}

		if (gsRequest.postData != null)
		{
			headers.Add("X-Signature", StringCipher.ComputeHmac(body, ConstantsNetwork.GetServerKeyBytes()));
		}
		WWW www = new WWW(url, body, headers);

		yield return www;

		// Without a callback the reply is never inspected, not even for errors.
		if (gsRequest.callback != null)
		{
			ProcessResponse(gsRequest, www);
		}
	}

	private IEnumerator GetCoroutine(GameServerGetRequest gsRequest)
	{
		string url = ConstantsNetwork.GetBaseURL() + "v2/" + gsRequest.path;
		WWW www = new WWW(url);
		
		yield return www;
		
		if (gsRequest.callback != null)
		{
			ProcessResponse(gsRequest, www);
		}
	}

	/// <summary>
	/// Same flow as the non-generic post; only the body serialization differs.
	/// </summary>
	private IEnumerator PostCoroutine<T>(GameServerPostRequest<T> gsRequest, IGameServerCredentials credentials, GameServerAuthType authType = GameServerAuthType.Session)
	{
		string url = ConstantsNetwork.GetBaseURL() + "v2/" + gsRequest.path;
		byte[] body = System.Text.Encoding.UTF8.GetBytes((gsRequest.postData != null) ? LitJson.JsonMapper.ToJson(gsRequest.postData).ToString() : "{}");
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (credentials != null)
		{
			headers.Add("Authorization", credentials.GetAuthorizationString(authType));
		}

		if (gsRequest.postData != null)
		{
			headers.Add("X-Signature", StringCipher.ComputeHmac(body, ConstantsNetwork.GetServerKeyBytes()));
		}

		WWW www = new WWW(url, body, headers);

		yield return www;

		if (gsRequest.callback != null)
		{
			ProcessResponse(gsRequest, www);
		}
	}

	/// <summary>
	/// Sorts the reply into one of several outcomes. A transport error becomes WWWError with no
	/// text, and text that does not parse counts as Ok with only responseString set. A status of
	/// "error" becomes GameError, is logged, and carries the message and code. Anything else is Ok,
	/// with data or arrayData taken from the data field by the requested type, and left null when
	/// that field is of another kind.
	/// </summary>
	private void ProcessResponse(GameServerRequest gsRequest, WWW www)
	{
		GameServerResponse response = new GameServerResponse();
		response.dataType = gsRequest.responseDataType;
		if (www.error != null)
		{
			response.status = GameServerResponseStatus.WWWError;
			gsRequest.callback(response);
			return;
		}

		response.responseString = www.text;
		var rootObject = JSON.Parse(response.responseString);
		if (rootObject == null)
		{
			response.status = GameServerResponseStatus.Ok;
			gsRequest.callback(response);
			return;
		}
		string status = rootObject["status"];
		if ("error".Equals(status))
		{
			Debug.LogError(response.responseString);
			response.status = GameServerResponseStatus.GameError;
			response.gameErrorMessage = rootObject["message"];
			response.errorCode = rootObject["code"].AsInt;
		}
		else
		{
			response.status = GameServerResponseStatus.Ok;
			switch (gsRequest.responseDataType)
			{
				case GameServerResponseDataType.JSONClass:
					response.data = rootObject["data"] as JSONClass;
					break;
				case GameServerResponseDataType.JSONArray:
					response.arrayData = rootObject["data"] as JSONArray;
					break;
			}
		}

		gsRequest.callback(response);
	}
}
