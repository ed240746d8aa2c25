// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a sign-in
// service with no account on this machine; authentication answers false at once.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class NoAccount : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[sign-in] no account on this machine: not signed in");
				callback(false);
			}
		}

		public static SocialPlatforms.ILocalUser localUser { get; } = new NoAccount();
	}
}
