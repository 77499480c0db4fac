/*
 * Thin wrappers over GameDevWare.Serialization JSON; Serialize suppresses type information, so the
 * output carries no type metadata for Deserialize to use.
 */
using UnityEngine;

public static class SerializationUtils
{
    public static string Serialize<T>(T value)
	{
		return GameDevWare.Serialization.Json.SerializeToString(value, GameDevWare.Serialization.SerializationOptions.SuppressTypeInformation);
    }

	public static T Deserialize<T>(string value)
	{
		return GameDevWare.Serialization.Json.Deserialize<T>(value);
	}
}
