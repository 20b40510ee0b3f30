// Stand-in for the Chartboost ad network (ChartboostSDK). No ad is shown: a cached ad is ready,
// and showing it uses it up at once; a rewarded video ends completed.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static CBLocation Default = new CBLocation();
		public static CBLocation IAPStore = new CBLocation();
	}

	public static class Chartboost
	{
		static HashSet<CBLocation> interstitials = new HashSet<CBLocation>(), rewardedVideos = new HashSet<CBLocation>();

		public static bool shouldPrefetchVideoContent { get; private set; }
		public static bool autoCacheAds { get; private set; }

		public static event Action<CBLocation> didCacheInterstitial, didCacheRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void setShouldPrefetchVideoContent(bool shouldPrefetch) { shouldPrefetchVideoContent = shouldPrefetch; }

		public static void setAutoCacheAds(bool autoCache) { autoCacheAds = autoCache; }

		public static void cacheInterstitial(CBLocation location)
		{
			interstitials.Add(location);
			didCacheInterstitial?.Invoke(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			rewardedVideos.Add(location);
			didCacheRewardedVideo?.Invoke(location);
		}

		public static bool hasInterstitial(CBLocation location) { return interstitials.Contains(location); }

		public static bool hasRewardedVideo(CBLocation location) { return rewardedVideos.Contains(location); }

		/// <summary>
		/// Only removes the cached ad. Unlike the SDK, no display, click or dismiss event fires,
		/// and autoCacheAds never re-caches, so hasInterstitial stays false until cacheInterstitial
		/// runs again.
		/// </summary>
		public static void showInterstitial(CBLocation location) { interstitials.Remove(location); }

		public static void showRewardedVideo(CBLocation location)
		{
			if (rewardedVideos.Remove(location))
				didCompleteRewardedVideo?.Invoke(location, 1);
		}
	}
}
