/*
 * Loads GameDataObject once and hands out the loaded component through sharedInstance. The
 * component handles in-app purchase results and exposes save fields as properties, several of
 * which report changes through SolroDex.UpdateCloudStat. It merges cloud data into local data by
 * keeping the larger value or the set flag. When stats or unlocks change, it sends messages to the
 * active objects in its notify lists. A saved file changes only when SaveData or the ad-removal
 * purchase path runs; the property setters never write one.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single access point for saved data; each change to a cloud-backed stat is also pushed through
/// SolroDex.
/// </summary>
public class GameSaveDataScript : MonoBehaviour, LocalStorageInterface {
	private GameDataObject gameData;
	/// <summary>
	/// Once this is set, LoadData returns at once, so only the first component that loads becomes
	/// _instance.
	/// </summary>
	public static bool loaded = false;
	static GameSaveDataScript _instance;
	
	public List<GameObject> notifyHighScoreChanges, notifyUnlockChanges, notifyIAPProcess, notifyAdRemoval;
	public HeadCollection iapLookupList;
	public int unlockCount;
	public bool startChartboost = true;
	public bool useAdmobInterstitial = true;

	/// <summary>
	/// Returns null until LoadData has finished, so callers that run before any Awake must check
	/// for null.
	/// </summary>
	public static GameSaveDataScript sharedInstance() {
		if (loaded) return _instance;
		Debug.Log("trying to access data too early");
		return null;
	}
	
	// Unity runs every Awake before any Start, so the data is there for the Start methods that read it.
	void Awake() {
		LoadData();
	}
	
	public void LoadData() {
		if (GameSaveDataScript.loaded) return;
		gameData = new GameDataObject();
		// The Inspector's unlockCount sets how many unlock slots Load creates.
		gameData.thisVersionUnlockCount = unlockCount;
		gameData.Load();
		GameSaveDataScript.loaded = true;
		_instance = this;
	}
	
	public void SaveData() {
		gameData.Save();
	}
	
	public void IAPProcessed (string productID) {
		switch(productID) {
			case "com.alsatix.zombiethrow.ads":
				AdsRemoved = true;
				AdNetworkManagerScript.DisableAds();
				SaveData();
				NotifyOfAdRemoval();
				break;
			default:
				// A head's position in headList is its unlock index, so the product whose iap
				// matches entry i unlocks slot i.
				for (int i=0; i<iapLookupList.headList.Count; i++) {
					if (productID.Equals(iapLookupList.headList[i].iap)) {
						UnlockItem(i);
						if (notifyUnlockChanges!=null) {
							for (int j=0; j<notifyUnlockChanges.Count; j++) {
								if (notifyUnlockChanges[j].activeInHierarchy) {	
									notifyUnlockChanges[j].SendMessage("UnlocksChangedInCloud");
								}
							}
						}
						break;
					}
				}
				break;
		}
		// This runs for every product ID, including ones that match nothing, so any listener
		// waiting on the purchase is always released.
		NotifyIAPEnd();
	}
	
	public void NotifyOfAdRemoval() {
		if (notifyAdRemoval!=null) {
			for (int j=0; j<notifyAdRemoval.Count; j++) {
				if (notifyAdRemoval[j].activeInHierarchy) {	
					notifyAdRemoval[j].SendMessage("AdRemovalPurchase");
				}
			}
		}
	}
	
	public void IAPFailed (string productID) {
		NotifyIAPEnd();
	}
	
	private void NotifyIAPEnd() {
		if (notifyIAPProcess!=null) {
			for (int j=0; j<notifyIAPProcess.Count; j++) {
				if (notifyIAPProcess[j].activeInHierarchy) {	
					notifyIAPProcess[j].SendMessage("IAPProcessEnd");
				}
			}
		}
	}
	
	#region Data Accessors
	
	public int EndlessHighscore {
		get {
			return gameData.endlessHighscore;
		}
		set {
			gameData.endlessHighscore = value;
			// The second argument is the stat slot. Slots 0 to 4 follow the same order that
			// FillCloudStorage and CloudStorageChanged use for values.
			SolroDex.UpdateCloudStat(value, 0);
		}
	}
	
	public int RapidFireHighscore {
		get {
			return gameData.rapidHighscore;
		}
		set {
			gameData.rapidHighscore = value;
			SolroDex.UpdateCloudStat(value, 1);
		}
	}
	
	public int MaxLevelReached {
		get {
			return gameData.maxLevelReached;
		}
		set {
			gameData.maxLevelReached = value;
			SolroDex.UpdateCloudStat(value, 2);
		}
	}
	
	public long LastPrizeTime {
		get {
			return gameData.lastPrizeTime;
		}
		set {
			gameData.lastPrizeTime = value;
			SolroDex.UpdateCloudStat(value, 3);
		}
	}
	
	public int PrizeCount {
		get {
			return gameData.prizeCount;
		}
		set {
			gameData.prizeCount = value;
			SolroDex.UpdateCloudStat(value, 4);
		}
	}
	
	/// <summary>
	/// This setter and those below only change local data and send nothing to SolroDex.
	/// </summary>
	public int SkullBalance {
		get {
			return gameData.skullBalance;
		}
		set {
			gameData.skullBalance = value;
		}
	}
	
	public int SelectedHead {
		get {
			return gameData.selectedHead;
		}
		set {
			gameData.selectedHead = value;
		}
	}
	
	public int SelectedGameMode {
		get {
			return gameData.selectedGameMode;
		}
		set {
			gameData.selectedGameMode = value;
		}
	}
	
	public long PrizeTargetTime {
		get {
			return gameData.prizeTargetTime;
		}
		set {
			gameData.prizeTargetTime = value;
		}
	}
	
	public bool AdsRemoved {
		get {
			return gameData.adsRemoved;
		}
		set {
			gameData.adsRemoved = value;
		}
	}
	
	public bool VideoOffers {
		get {
			// While ads are still shown, video offers are always reported as on, whatever is
			// stored.
			if (!gameData.adsRemoved) return true;
			return gameData.videoOffers;
		}
		set {
			gameData.videoOffers = value;
		}
	}
	
	public bool StartAdmob {
		get {
			return true;
		}
	}
	public bool StartChartboost {
		get {
			return startChartboost;
		}
	}
	public bool UseAdmobInterstitial {
		get {
			return useAdmobInterstitial;
		}
	}
	public bool UseAdmobBanner {
		get {
			return true;
		}
	}
	/// <summary>
	/// The ad service is wanted only while ads have not been removed.
	/// </summary>
	public bool StartAdmobService {
		get {
			return !gameData.adsRemoved;
		}
	}
	
	public bool UnlockedItem(int index) {
		// An index out of range counts as locked instead of throwing.
		if (index<0 || index>=gameData.unlockValues.Count) return false;
		return gameData.unlockValues[index]>0;
	}
	
	public void UnlockItem(int index) {
		// Only a change from 0 to 1 is made and reported to the cloud, so unlocking the same item
		// again does nothing.
		if (index>=0 && index<gameData.unlockValues.Count && gameData.unlockValues[index]==0) {
			gameData.unlockValues[index] = 1;
			SolroDex.UnlockCloudItem(index);
		}
	}
	
	#endregion
	
	#region CloudKit Methods
	public void FillCloudStorage(CloudDataClass cloudData) { 
		if (cloudData.isUnlockList) {
			// Only indexes present in both lists are copied; any extra cloud entries keep their
			// values.
			for (int i=0; i<cloudData.values.Length; i++) {
				if (gameData.unlockValues.Count>i) {
					cloudData.values[i] = gameData.unlockValues[i];
				}
			}
		} else {
			cloudData.values[0] = gameData.endlessHighscore;
			cloudData.values[1] = gameData.rapidHighscore;
			cloudData.values[2] = gameData.maxLevelReached;
			cloudData.values[3] = gameData.lastPrizeTime;
			cloudData.values[4] = gameData.prizeCount;
		}
	}
	
	public void CloudStorageChanged(CloudDataClass cloudData) {
		if (cloudData.isUnlockList) {
			bool changed = false;
			for (int i=0; i<cloudData.values.Length; i++) {
				// The merge can only unlock items and never locks them again, so a zero from the
				// cloud never undoes a local unlock.
				if (gameData.unlockValues.Count>i && cloudData.values[i]!=0 && gameData.unlockValues[i]==0) {
					gameData.unlockValues[i] = 1;
					changed = true;
				}
			}
			// While initializing is set, changes are applied without messages to listeners.
			if (changed && !cloudData.initializing) {
				if (notifyUnlockChanges!=null) {
					for (int j=0; j<notifyUnlockChanges.Count; j++) {
						if (notifyUnlockChanges[j].activeInHierarchy) {	
							notifyUnlockChanges[j].SendMessage("UnlocksChangedInCloud");
						}
					}
				}
			}
		} else {
			bool changed = false;
			// Each stat keeps the larger value: a cloud 120 over a local 90 gives 120, while a
			// cloud 50 leaves 90 in place.
			if (cloudData.values[0]>gameData.endlessHighscore) {
				gameData.endlessHighscore = (int)cloudData.values[0];
				changed = true;
			}
			if (cloudData.values[1]>gameData.rapidHighscore) {
				gameData.rapidHighscore = (int)cloudData.values[1];
				changed = true;
			}
			if (cloudData.values[2]>gameData.maxLevelReached) {
				gameData.maxLevelReached = (int)cloudData.values[2];
				changed = true;
			}
			// The prize fields are merged without setting changed, so on their own they never
			// trigger ScoresChangedInCloud.
			if (cloudData.values[3]>gameData.lastPrizeTime) {
				gameData.lastPrizeTime = cloudData.values[3];
			}
			if (cloudData.values[4]>gameData.prizeCount) {
				gameData.prizeCount = (int)cloudData.values[4];
			}
			if (changed && !cloudData.initializing) {
				if (notifyHighScoreChanges!=null) {
					for (int i=0; i<notifyHighScoreChanges.Count; i++) {
						if (notifyHighScoreChanges[i].activeInHierarchy) {	
							notifyHighScoreChanges[i].SendMessage("ScoresChangedInCloud");
						}
					}
				}
			}
		}
	}
	#endregion
}
