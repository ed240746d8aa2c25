// Stand-in for the Tenjin attribution SDK (BaseTenjin, Tenjin, and its MiniJson helper): records
// each call and logs it, nothing is sent; MiniJson really parses JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class BaseTenjin
{
	public void Connect() { Tenjin.Record("Connect"); }

	public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
	{
		Tenjin.Record(string.Format(CultureInfo.InvariantCulture, "Transaction {0} {1} {2} {3}", productId, quantity, unitPrice, currencyCode));
	}

	public void SendEvent(string eventName) { Tenjin.Record("SendEvent " + eventName); }
}

public static class Tenjin
{
	public static List<string> Calls = new List<string>();

	static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

	public static BaseTenjin getInstance(string apiKey)
	{
		BaseTenjin tenjin;
		if (!instances.TryGetValue(apiKey, out tenjin)) instances[apiKey] = tenjin = new BaseTenjin();
		return tenjin;
	}

	internal static void Record(string call)
	{
		Calls.Add(call);
		UnityEngine.Debug.Log("[tenjin] " + call);
	}
}

public static class MiniJson
{
	/// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, double, bool or null; null for invalid JSON.</summary>
	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var map = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Convert(p.Value);
				return map;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
