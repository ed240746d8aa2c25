// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics.CustomEvent): records each event
// and writes one line to the log; nothing is sent.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public class RecordedEvent
	{
		public string Name;
		public Dictionary<string, object> Data;
	}

	public static class Analytics
	{
		public static List<RecordedEvent> Events = new List<RecordedEvent>();

		/// <summary>
		/// This stub always returns Ok and only records and logs the event, unlike Unity, which
		/// sends it and can return error results.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			Events.Add(new RecordedEvent { Name = customEventName, Data = data });
			var parts = new List<string>();
			foreach (KeyValuePair<string, object> kv in data) parts.Add(kv.Key + "=" + System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			Debug.Log("[analytics] " + customEventName + " {" + string.Join(", ", parts) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
