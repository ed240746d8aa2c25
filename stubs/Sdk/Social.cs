// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a sign-in
// service with no account on this machine; authentication answers false at once.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class NoAccount : SocialPlatforms.ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("[sign-in] no account on this machine: not signed in");
				callback(false);
			}
		}

		public static SocialPlatforms.ILocalUser localUser { get; } = new NoAccount();
	}
}
