// Stand-in for the Unity Ads network (UnityEngine.Advertisements). No ad is shown: once
// initialized an ad is always ready, and it ends at once, finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

		public static bool IsReady(string placementId) { return isInitialized; }

		public static void Show(string placementId, ShowOptions showOptions = null)
		{
			showOptions?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
