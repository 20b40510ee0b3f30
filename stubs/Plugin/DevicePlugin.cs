// Stand-in for the maker's device plugin: the app store and save side (RDUnityUberPlugin), the
// cloud side (SolroDex) and their callback types (LocalStorageInterface, CloudDataClass). The
// store answers unpaid: no purchase goes through, and nothing is restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The game's storage, as the plugin calls it.</summary>
public interface LocalStorageInterface
{
	void SaveData();
	void IAPFailed(string productID);
}

/// <summary>A cloud record: stats by slot, or the unlock list.</summary>
public class CloudDataClass
{
	public bool isUnlockList;
	public bool initializing;
	public long[] values;
}

public static class RDUnityUberPlugin
{
	/// <summary>The prices that the store lists, by product; the host may fill it.</summary>
	public static Dictionary<string, string> prices = new Dictionary<string, string>();

	/// <summary>The plugin saves when the app closes.</summary>
	static RDUnityUberPlugin()
	{
		Application.quitting += SaveEverything;
	}

	static LocalStorageInterface Storage()
	{
		return Object.FindObjectsOfType<MonoBehaviour>().OfType<LocalStorageInterface>().FirstOrDefault();
	}

	public static bool canBuyIAP() { return true; }

	/// <summary>The store answers unpaid.</summary>
	public static void IAPPurchase(string productId)
	{
		Debug.Log("Store: " + productId + " was not paid for");
		Storage()?.IAPFailed(productId);
	}

	public static void RestorePurchases() { Debug.Log("Store: nothing to restore"); }

	public static void MoreGames() { Debug.Log("Store: the maker's page would open"); }

	public static string GetIAPPrice(string productId)
	{
		return prices.TryGetValue(productId, out string price) ? price : string.Empty;
	}

	public static void SaveEverything() { Storage()?.SaveData(); }
}

public static class SolroDex
{
	/// <summary>JSON that the host may set, applied last when the save data loads.</summary>
	public static string dataOverride = string.Empty;

	/// <summary>The cloud record that the game writes.</summary>
	public static Dictionary<int, long> cloudStats = new Dictionary<int, long>();
	public static List<int> cloudUnlocks = new List<int>();

	public static string GetDataOverride() { return dataOverride; }

	public static bool canBuyIAP() { return RDUnityUberPlugin.canBuyIAP(); }

	public static void UpdateCloudStat(long value, int slot) { cloudStats[slot] = value; }

	public static void UnlockCloudItem(int index) { cloudUnlocks.Add(index); }
}
