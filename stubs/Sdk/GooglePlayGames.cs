// Stand-in for the Google Play Games plugin: activation is recorded and logged; sign-in itself
// goes through Social.localUser (no account on this machine).
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool Activated;

		public static void Activate()
		{
			Activated = true;
			UnityEngine.Debug.Log("[play games] platform activated");
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	// The game imports this namespace; a namespace only exists with a type in it.
	public enum SignInStatus { Success, NotAuthenticated }
}
