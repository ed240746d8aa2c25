// Stand-in for Unity Remote Settings: there is no server, so each key answers its default and
// Updated is never raised (nothing is fetched).
namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();

#pragma warning disable 67
		public static event UpdatedEventHandler Updated;
#pragma warning restore 67

		public static int GetInt(string key, int defaultValue = 0) { return defaultValue; }

		public static bool GetBool(string key, bool defaultValue = false) { return defaultValue; }
	}
}
