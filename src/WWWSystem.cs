/*
 * Runs HTTP requests as coroutines on the one WWWSystem object that registered itself in Awake, so
 * every static method needs that object alive. Each request passes through wait, which keeps a
 * count of requests in flight for isTransmitting and calls the callback once the request ends.
 * wrapAndSend sends a dictionary as a JSON body and rebuilds the reply with toObject before
 * handing it on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

/// <summary>
/// HTTP requests over the engine's WWW, run as coroutines on the network object. wrapAndSend posts
/// a JSON object and hands back the JSON reply as a Dictionary (objects as Dictionary, arrays as
/// List&lt;object&gt;, numbers as long or double); a failed request replies {"error": -1}.
/// </summary>
public class WWWSystem : MonoBehaviour
{
	static WWWSystem instance;
	/// <summary>
	/// wait raises this before the yield and lowers it in a finally once the request has ended.
	/// </summary>
	static int transmitting = 0;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// Only the registered object clears the static, so destroying a second copy leaves the
		// live one in place.
		if (instance == this) {
			instance = null;
		}
	}

	public static bool isTransmitting()
	{
		return transmitting > 0;
	}

	public static void send(string url, byte[] postData, Action<WWW> callback)
	{
		WWW www = postData == null ? new WWW(url) : new WWW(url, postData);
		instance.StartCoroutine(instance.wait(www, callback));
	}

	public static void cachedAndSend(string url, Hash128 hash, Action<WWW> callback)
	{
		instance.StartCoroutine(instance.wait(WWW.LoadFromCacheOrDownload(url, hash), callback));
	}

	public static void wrapAndSend(string url, Dictionary<string, object> sendVals, Action<Dictionary<string, object>> callback)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(sendVals));
		WWW www = new WWW(url, body, headers);
		instance.StartCoroutine(instance.wait(www, (WWW done) => {
			Dictionary<string, object> reply;
			// A request fails only when it has an error and also no body text; an error status
			// that still returns text is parsed as a normal reply.
			if (!string.IsNullOrEmpty(done.error) && string.IsNullOrEmpty(done.text)) {
				Debug.LogWarning(url + " : " + done.error);
				reply = new Dictionary<string, object>();
				reply["error"] = -1L;
			} else {
				// The document is disposed when this block ends, so toObject copies every value
				// into new objects; the root must be a JSON object for the cast to succeed.
				using (JsonDocument doc = JsonDocument.Parse(done.text)) {
					reply = (Dictionary<string, object>)toObject(doc.RootElement);
				}
			}
			callback(reply);
		}));
	}

	IEnumerator wait(WWW www, Action<WWW> callback)
	{
		transmitting++;
		try {
			yield return www;
		} finally {
			transmitting--;
		}
		callback(www);
	}

	static object toObject(JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			Dictionary<string, object> map = new Dictionary<string, object>();
			foreach (JsonProperty p in e.EnumerateObject()) {
				map[p.Name] = toObject(p.Value);
			}
			return map;
		case JsonValueKind.Array:
			List<object> list = new List<object>();
			foreach (JsonElement item in e.EnumerateArray()) {
				list.Add(toObject(item));
			}
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			// Integers that fit in 64 bits come back as long; others, such as 1.5 or 1e30, come
			// back as double.
			long l;
			if (e.TryGetInt64(out l)) {
				return l;
			}
			return e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
