// Stand-in for the Facebook SDK (Facebook.Unity.FB): initialises at once and records app
// activations; nothing is sent.
namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static int ActivationCount;

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			UnityEngine.Debug.Log("[facebook] initialised");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			ActivationCount++;
			UnityEngine.Debug.Log("[facebook] app activation " + ActivationCount);
		}
	}
}
