/*
 * Keeps one persistent ad manager that requests Chartboost and AdMob ads at launch unless ads are
 * removed, then serves interstitials and rewarded videos through static methods. Start keeps the
 * first object as the static instance and destroys any later copy, and the static adsLoaded flag
 * stops ads being set up twice. The static methods read seconds-based timestamps on that instance
 * to space ads apart, and every successful show path stamps them again. Rewarded videos come from
 * Chartboost when chartboostForVideo is set, otherwise from Unity Ads. Either way, a finished
 * video sends "VideoRewardEarned" with lastVideoRewardType to the listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine.Advertisements;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdNetworkManagerScript : MonoBehaviour {
	/// <summary>
	/// The code here sets this only on the Chartboost video paths; it gates OfferRewardedVideo,
	/// ShowRewardedVideo and the first branch of EnableVideoService.
	/// </summary>
	public static bool videosStarted;

	/// <summary>
	/// Static, so it outlives scene loads; it is true once startup ad requests are made and is
	/// cleared by DisableAds.
	/// </summary>
	private static bool adsLoaded = false;
	private static AdNetworkManagerScript instance;

	// Chartboost objects
	public GameObject chartboost;

	// Admob variables
	public string admobiOSBannerID;
	public string admobiOSInterstitialID;
	public string admobAndroidBannerID;
	public string admobAndroidInterstitialID;
	/// <summary>
	/// Stays null on platforms other than iOS and Android, because the request methods create no ad
	/// there.
	/// </summary>
	protected BannerView bannerView;
	protected InterstitialAd interstitialAd;

	// Shared variables
	public bool chartboostForVideo;
	/// <summary>
	/// Only entries active in the hierarchy receive the reward message.
	/// </summary>
	public List<GameObject> notifyVideoRewards;

	// Chartboost variables
	private bool chartboostStarted;
	/// <summary>
	/// These two flags stop a handler from being added twice to a Chartboost event, which would run
	/// it twice per event.
	/// </summary>
	private bool cbDelegates;
	private bool cbVideoDelegates;

	// Timer variables
	private long incentivizedVideoTime;
	/// <summary>
	/// All three hold seconds counted from DateTime.MinValue and start at 0, so until they are
	/// stamped every spacing check sees a huge gap and passes.
	/// </summary>
	private long interstitialVideoTime;
	private long interstitialTime;

	// keeping tabs on when the playervideoservice is asked to turn on or off
	private int videoServiceChanges;
	/// <summary>
	/// State is what was last applied to Chartboost and Required is what was last asked for; a
	/// mismatch is settled on resume.
	/// </summary>
	private bool videoServiceState;
	private bool videoServiceRequired;

	private string lastVideoRewardType;

	/// <summary>
	/// Unity calls OnEnable before Start, so the explicit OnEnable call below is what registers
	/// delegates and stamps the timers once ads are loaded.
	/// </summary>
	void Start() {
		if (instance == null) {
			if (!adsLoaded) {
				if (!GameSaveDataScript.sharedInstance().AdsRemoved) {
					if (GameSaveDataScript.sharedInstance().StartChartboost) {
						InitChartboost();
						// Video content is prefetched only when Chartboost also serves the
						// rewarded videos.
						Chartboost.setShouldPrefetchVideoContent(chartboostForVideo);
						Chartboost.cacheInterstitial(CBLocation.Default);
					}

					if (GameSaveDataScript.sharedInstance().StartAdmob) {
						if (GameSaveDataScript.sharedInstance().UseAdmobBanner) {
							RequestBanner();
						}
						if (GameSaveDataScript.sharedInstance().UseAdmobInterstitial) {
							RequestInterstitial();
						}
					}
					adsLoaded = true;
					// Stamping interstitialTime and incentivizedVideoTime here means ShouldShowAd
					// refuses for the first 120 seconds, since it needs more than 90 since the
					// interstitial and more than 120 since the rewarded video.
					OnEnable ();
				}

				if (chartboostForVideo) {
					// Even with ads removed, Chartboost is still started for rewarded videos when
					// video offers are on.
					if (GameSaveDataScript.sharedInstance().AdsRemoved && GameSaveDataScript.sharedInstance().StartChartboost && GameSaveDataScript.sharedInstance().VideoOffers) {
						InitChartboost();
						EnableVideoDelegates();
					}
					// True only if InitChartboost ran in one of the branches above.
					if (chartboostStarted) {
						Chartboost.cacheRewardedVideo(CBLocation.IAPStore);
						videosStarted = true;
						videoServiceRequired = true;
						videoServiceState = true;
					}
				} else {
					GetComponent<UnityAdsInitializer>().Init();
				}
			}
			// Marked to survive scene loads; a copy created by a later scene reaches the else
			// branch and is destroyed.
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);	
		}
	}

	void OnApplicationPause(bool paused) {
		// Acts only on resume, and only when the wanted and applied video states differ.
		if (!paused && instance != null && videosStarted && chartboostStarted && chartboostForVideo && GameSaveDataScript.sharedInstance().VideoOffers && videoServiceState != videoServiceRequired) {
			// Example: with videoServiceChanges at 11 and prefetching off, the resume leaves it
			// off.
			if (videoServiceChanges > 10 && !videoServiceState) {
				return;
			}
			Chartboost.setShouldPrefetchVideoContent(GameSaveDataScript.sharedInstance().VideoOffers);
			Chartboost.setAutoCacheAds(GameSaveDataScript.sharedInstance().VideoOffers);
			videoServiceRequired = GameSaveDataScript.sharedInstance().VideoOffers;
			videoServiceState = videoServiceRequired;
		}
	}
		
	void OnEnable () {
		if (adsLoaded) {
			if (GameSaveDataScript.sharedInstance().StartChartboost) {
				EnableAdDelegates ();
			}
			
			// Both stamps push back the next interstitial, as worked in Start.
			interstitialTime = incentivizedVideoTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		}

		// Video delegates do not depend on adsLoaded, so players who removed ads still get
		// Chartboost reward callbacks.
		if (chartboostStarted && chartboostForVideo) {
			EnableVideoDelegates ();
		}
	}

	void OnDisable () {
		if (adsLoaded && GameSaveDataScript.sharedInstance().StartChartboost) {
			DisableAdDelegates ();
		}
		DisableVideoDelegates ();
	}
	
	private void EnableAdDelegates() {
		if (!cbDelegates) {
			Chartboost.didCacheInterstitial += didCacheInterstitial;
			cbDelegates = true;
			Debug.Log ("CB event registered");
		}
	}

	private void DisableAdDelegates() {
		if (cbDelegates) {
			Chartboost.didCacheInterstitial -= didCacheInterstitial;
			cbDelegates = false;
			Debug.Log ("CB event deregistered");
		}
	}

	private void EnableVideoDelegates() {
		if (chartboostForVideo && GameSaveDataScript.sharedInstance().StartChartboost && !cbVideoDelegates) {
			Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
			Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
			cbVideoDelegates = true;
			Debug.Log ("CB video events registered");
		}
	}

	/// <summary>
	/// The flag is cleared on both branches, so a later EnableVideoDelegates will subscribe again.
	/// </summary>
	private void DisableVideoDelegates() {
		if (cbVideoDelegates) {
			if (GameSaveDataScript.sharedInstance().StartChartboost && chartboostStarted) {
				Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
				Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
				Debug.Log ("CB video events deregistered");
			} else {
				Debug.Log ("CB video deregister call shouldn't be here");
			}
			cbVideoDelegates = false;
		}
	}

	private void RequestBanner() {
		// Any platform but iPhone picks the Android ID, but the check below makes a request only
		// on iOS or Android.
		string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer ? admobiOSBannerID : admobAndroidBannerID;
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			AdRequest request = new AdRequest.Builder().Build();
			bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
			bannerView.LoadAd(request);
		}
	}

	private void RequestInterstitial() {
		string adUnitId = Application.platform == RuntimePlatform.IPhonePlayer ? admobiOSInterstitialID : admobAndroidInterstitialID;
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			interstitialAd = new InterstitialAd(adUnitId);
			AdRequest request = new AdRequest.Builder().Build();
			interstitialAd.LoadAd(request);
		}
	}

	private void didCacheInterstitial(CBLocation location) {
		Debug.Log ("CB Cache event");
	}

	private void didCacheRewardedVideo(CBLocation location) {
		Debug.Log ("CB Video Cache event");
	}
		
	/// <summary>
	/// A video shown as an interstitial also counts as an interstitial for ShouldShowAd.
	/// </summary>
	private void ShowingInterstitialVideo() {
		interstitialTime = interstitialVideoTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
	}

	private void ShowingIncentivizedVideo() {
		incentivizedVideoTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
	}

	private void ShowingInterstitial() {
		interstitialTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
	}

	/// <summary>
	/// Example: with a rewarded video at t=1000 and an interstitial video at t=1100, this is first
	/// true at t=1281.
	/// </summary>
	private bool ShouldTryVideo() {
		long now = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		if (now - incentivizedVideoTime > 180 && now - interstitialVideoTime > 180) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same as ShouldTryVideo, but the gap since an interstitial video only has to pass 120 seconds
	/// instead of 180.
	/// </summary>
	private bool FallbackToVideo() {
		long now = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		if (now - incentivizedVideoTime > 180 && now - interstitialVideoTime > 120) {
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// Example: an interstitial at t=500 and no rewarded video since t=0 gives true from t=591.
	/// </summary>
	private bool ShouldShowAd() {
		long now = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		if (now - interstitialTime > 90 && now - instance.incentivizedVideoTime > 120) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A stricter spacing of 180 and 240 seconds; instance must exist, because it is read without a
	/// check.
	/// </summary>
	public static bool ShowAdAlready() {
		long now = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		if (now - instance.interstitialTime > 180 && now - instance.incentivizedVideoTime > 240) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// On a Chartboost miss it asks for a cache, so a later call may return true.
	/// </summary>
	public static bool OfferRewardedVideo() {
		if (videosStarted && instance != null && GameSaveDataScript.sharedInstance().VideoOffers) {
			if (instance.chartboostForVideo) {
				if (instance.chartboostStarted) {
					if (Chartboost.hasRewardedVideo(CBLocation.IAPStore)) {
						return true;
					}
					Chartboost.cacheRewardedVideo(CBLocation.IAPStore);
				}
			} else {
				if (Advertisement.IsReady("rewardedVideo")) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The reward type is stored before the show call so the completion handlers can send it on.
	/// </summary>
	public static bool ShowRewardedVideo(string videoRewardType) {
		if (videosStarted && instance != null && GameSaveDataScript.sharedInstance().VideoOffers) {
			if (instance.chartboostForVideo) {
				if (instance.chartboostStarted) {
					if (Chartboost.hasRewardedVideo(CBLocation.IAPStore)) {
						instance.lastVideoRewardType = videoRewardType;
						Chartboost.showRewardedVideo(CBLocation.IAPStore);
						instance.ShowingIncentivizedVideo();
						return true;
					}
					Chartboost.cacheRewardedVideo(CBLocation.IAPStore);
				}
			} else {
				if (Advertisement.IsReady("rewardedVideo")) {
					ShowOptions options = new ShowOptions();
					options.resultCallback = instance.HandleShowResult;
					instance.lastVideoRewardType = videoRewardType;
					Advertisement.Show("rewardedVideo", options);
					instance.ShowingIncentivizedVideo();
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The reward amount Chartboost passes is ignored; listeners get only the stored reward type.
	/// </summary>
	private void didCompleteRewardedVideo(CBLocation location, int reward) {
		if (notifyVideoRewards != null) {
			for (int i=0;i < notifyVideoRewards.Count;i++) {
				if (notifyVideoRewards[i].activeInHierarchy) {
					notifyVideoRewards[i].SendMessage("VideoRewardEarned", instance.lastVideoRewardType);
				}
			}
		}
	}

	/// <summary>
	/// Only a finished Unity Ads video sends the reward message; skipped or failed ones just log.
	/// </summary>
	private void HandleShowResult (ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			if (notifyVideoRewards != null) {
				for (int i=0;i < notifyVideoRewards.Count;i++) {
					if (notifyVideoRewards[i].activeInHierarchy) {
						notifyVideoRewards[i].SendMessage("VideoRewardEarned", instance.lastVideoRewardType);
					}
				}
			}
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogWarning ("Video failure.");
			break;
		}
	}

	/// <summary>
	/// Order of attempts: a 40 percent chance at a Unity Ads video, then AdMob, then Chartboost,
	/// then a fallback video. It returns true only if something was shown, and instance must exist
	/// whenever adsLoaded is true.
	/// </summary>
	public static bool ShowInterstitial() {
		if (adsLoaded && instance.ShouldShowAd()) {
			// Asks Chartboost to cache ahead even when another network ends up showing this time.
			if (GameSaveDataScript.sharedInstance().StartChartboost && !Chartboost.hasInterstitial(CBLocation.Default)) {
				Chartboost.cacheInterstitial(CBLocation.Default);
			}
			//Random chance to play a video ad instead
			if (!instance.chartboostForVideo && UnityEngine.Random.Range (0.0f, 1.0f) > 0.6f && instance.ShouldTryVideo()) {
				if (Advertisement.IsReady("video")) {
					Advertisement.Show ("video");
					instance.ShowingInterstitialVideo();
					return true;
				}
			}
			// AdMob wins over Chartboost when both have an ad ready.
			if (GameSaveDataScript.sharedInstance().StartAdmob && GameSaveDataScript.sharedInstance().UseAdmobInterstitial && instance.interstitialAd != null && instance.interstitialAd.IsLoaded()) {
				// Show the interstitial ad to the user
				instance.interstitialAd.Show();
				instance.ShowingInterstitial();
				return true;
			} else if (GameSaveDataScript.sharedInstance().StartChartboost && Chartboost.hasInterstitial(CBLocation.Default)) {
				Chartboost.showInterstitial(CBLocation.Default);
				instance.ShowingInterstitial();
				return true;
			}
			// A last try with the looser 120-second spacing of FallbackToVideo.
			if (!instance.chartboostForVideo && instance.FallbackToVideo() && Advertisement.IsReady("video")) {
				Advertisement.Show ("video");
				instance.ShowingInterstitialVideo();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first call starts the video service. Later Chartboost calls turn prefetching back on
	/// only while videoServiceChanges is below 3. Example: start makes it 1 and a disable makes it
	/// 2. The next enable makes it 3, so prefetching stays off with Required true and State false
	/// until OnApplicationPause reapplies VideoOffers on resume.
	/// </summary>
	public static void EnableVideoService() {
		if (!videosStarted && instance != null) {
			if (!instance.chartboostForVideo) {
				// This branch leaves videosStarted as it is.
				instance.GetComponent<UnityAdsInitializer>().Init();
			} else {
				instance.InitChartboost ();
				instance.EnableVideoDelegates();
				Chartboost.cacheRewardedVideo(CBLocation.IAPStore);
				videosStarted = true;
				instance.videoServiceRequired = true;
				instance.videoServiceState = true;
				instance.videoServiceChanges++;
			}
		} else if (instance != null && instance.chartboostForVideo && instance.chartboostStarted) {
			instance.videoServiceRequired = true;
			instance.videoServiceChanges++;
			if (instance.videoServiceChanges < 3 && !instance.videoServiceState) {
				Chartboost.setShouldPrefetchVideoContent (true);
				Chartboost.setAutoCacheAds (true);
				if (!Chartboost.hasRewardedVideo (CBLocation.IAPStore)) {
					Chartboost.cacheRewardedVideo(CBLocation.IAPStore);
				}
				instance.videoServiceState = true;
			}
		}
	}

	/// <summary>
	/// Unlike enabling, this turns prefetch and auto-cache off straight away whatever the change
	/// count.
	/// </summary>
	public static void DisableVideosRequested() {
		if (videosStarted && instance != null && instance.chartboostForVideo && instance.chartboostStarted) {
			instance.videoServiceRequired = false;
			instance.videoServiceChanges++;
			if (instance.videoServiceState) {
				Chartboost.setShouldPrefetchVideoContent(false);
				Chartboost.setAutoCacheAds (false);
				instance.videoServiceState = false;
			}
		}
	}

	/// <summary>
	/// Activating the chartboost object is what starts Chartboost, and the flag keeps that to once.
	/// </summary>
	void InitChartboost() {
		if (!chartboostStarted) {
			chartboost.SetActive(true);
			chartboostStarted = true;
		}
	}

	/// <summary>
	/// Tears down ads after they are removed. Chartboost is destroyed only when it does not serve
	/// videos; otherwise its prefetching follows VideoOffers. AdMob ad objects are destroyed, and
	/// clearing adsLoaded makes ShowInterstitial return false from then on.
	/// </summary>
	public static void DisableAds() {
		if (adsLoaded) {
			if (instance != null) {
				instance.DisableAdDelegates ();
				if (GameSaveDataScript.sharedInstance().StartChartboost) {
					if (!instance.chartboostForVideo) {
						Destroy (instance.chartboost);
						instance.chartboostStarted = false;
					} else {
						Chartboost.setShouldPrefetchVideoContent(GameSaveDataScript.sharedInstance().VideoOffers);
						Chartboost.setAutoCacheAds (GameSaveDataScript.sharedInstance().VideoOffers);
						instance.videoServiceRequired = GameSaveDataScript.sharedInstance().VideoOffers;
						instance.videoServiceState = instance.videoServiceRequired;
					}
				}
				if (GameSaveDataScript.sharedInstance().StartAdmob) {
					if (GameSaveDataScript.sharedInstance().UseAdmobBanner && instance.bannerView != null) {
						instance.bannerView.Destroy ();
					}
					if (GameSaveDataScript.sharedInstance().UseAdmobInterstitial && instance.interstitialAd != null) {
						instance.interstitialAd.Destroy ();
					}
				}
			}
			adsLoaded = false;
		}
	}
}
