// Replaces EncryptedPlayerPrefs (the engine community's script): values are kept in PlayerPrefs,
// each beside a keyed hash; a value whose hash does not match reads as missing.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Ints are stored as invariant-culture strings; the hash sits under key + "#hash", and HasKey
/// ignores it, so HasKey can be true while GetString gives the default.
/// </summary>
public static class EncryptedPlayerPrefs
{
	static readonly byte[] hashKey = Encoding.UTF8.GetBytes("EncryptedPlayerPrefs");

	static string hashOf(string key, string value)
	{
		using (HMACSHA256 hmac = new HMACSHA256(hashKey)) {
			return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(key + "\n" + value)));
		}
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(key + "#hash", hashOf(key, value));
	}

	public static string GetString(string key, string defaultValue)
	{
		if (!PlayerPrefs.HasKey(key)) {
			return defaultValue;
		}
		string value = PlayerPrefs.GetString(key, defaultValue);
		if (PlayerPrefs.GetString(key + "#hash", string.Empty) != hashOf(key, value)) {
			return defaultValue;
		}
		return value;
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static int GetInt(string key, int defaultValue)
	{
		return int.Parse(GetString(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
