using UnityEngine;



#if UNITY_ADS
using UnityEngine.Advertisements;
#endif


public class UnityAdsInitializer : MonoBehaviour {

    public bool testMode;
    public string iosGameId = "YOUR_IOS_GAME_ID";
    public string androidGameId = string.Empty;

    // Use this for initialization
    public void Init () {

        string id = null;
        #if UNITY_ANDROID
        id = androidGameId;
        #else
        id = iosGameId;
        #endif

        #if UNITY_ADS
        if (id != null)
        {
            if (!GameSaveDataScript.sharedInstance().VideoOffers)
            {
                return;
            }
            if (Advertisement.isSupported && !Advertisement.isInitialized)
            {
                Advertisement.Initialize(id, testMode);

                AdNetworkManagerScript.videosStarted = true;
            }
        }

        #endif
    }

}
