/*
 * Holds the saved game state and moves it to and from JSON files in
 * Application.persistentDataPath. Load fills the unlock list with zeros, reads the main save, then
 * backup1, then backup2, stopping once a checksum is set. It then applies the SolroDex override
 * and copies the stored unlock values into the runtime list. Save copies the runtime list back
 * into the serialized list and writes the main file. It then moves the old backup1 into backup2
 * before writing backup1.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameDataObject {
	
	/// <summary>
	/// The caller sets this before Load to size the unlock list. Load and Save put it back to
	/// unlockCount, so any value read from a file is not kept.
	/// </summary>
	public int thisVersionUnlockCount = 30;
	/// <summary>
	/// This is the list JsonUtility writes and reads; unlockValues is the working list that the
	/// rest of the code changes.
	/// </summary>
	public List<int> serializedUnlockValues;
	
	public int endlessHighscore;
	public int rapidHighscore;
	public int maxLevelReached;
	public int prizeCount;
	public long lastPrizeTime;
	public long prizeTargetTime;
	public bool adsRemoved;
	public bool videoOffers;
	public int checksum;
	public int selectedHead = -1;
	public int selectedGameMode = -1;
	public int skullBalance = 25;
	/// <summary>
	/// This field is private and not marked SerializeField, so JsonUtility skips it and
	/// FromJsonOverwrite cannot change it while files are read.
	/// </summary>
	int unlockCount;

	[NonSerialized]
	public List<int> unlockValues = new List<int>();
	[NonSerialized]
	public bool loadErrors;
	
	public void Load() {
		// Every unlock starts locked, so any slot a file does not cover reads as zero.
		unlockCount=thisVersionUnlockCount;
		for (int i=0; i<unlockCount; i++) {
			unlockValues.Add(0);
		}
		string kvString = null;
		string path = Path.Combine(Application.persistentDataPath, "savegame.dat");
		if (File.Exists(path)) {
			kvString = File.ReadAllText(path);
			try {
				JsonUtility.FromJsonOverwrite(kvString, this);
			} catch (Exception) {
				// A truncated or malformed file counts as missing, so the backups are tried.
				checksum = 0;
			}
			Debug.Log("Loaded firstPath");
		}
		// Save always writes checksum 42, so zero here means the main file was missing, unreadable
		// or did not carry it, and the first backup is tried.
		if (checksum==0) {
			path = Path.Combine(Application.persistentDataPath, "savegame.backup1");
			Debug.Log("Trying 2ndPath");
			loadErrors = true;
			if (File.Exists(path)) {
				kvString = File.ReadAllText(path);
				try {
					JsonUtility.FromJsonOverwrite(kvString, this);
				} catch (Exception) {
					checksum = 0;
				}
				Debug.Log("Loaded 2ndPath");
			}
		}
		if (checksum==0) {
			path = Path.Combine(Application.persistentDataPath, "savegame.backup2");
			Debug.Log("Trying 3rdPath");
			loadErrors = true;
			if (File.Exists(path)) {
				Debug.Log("Loaded 3rdPath");
				kvString = File.ReadAllText(path);
				try {
					JsonUtility.FromJsonOverwrite(kvString, this);
				} catch (Exception) {
					checksum = 0;
				}
			}
		}
		// Data from SolroDex is applied last and overrides anything read from disk; an empty
		// string skips it.
		kvString = SolroDex.GetDataOverride();
		if (!kvString.Equals(string.Empty)) {
			JsonUtility.FromJsonOverwrite(kvString, this);
			Debug.Log("Got OverrideData from plugin");
		}
		// Stored values are copied only up to the current count. With a count of 30, a file with
		// 20 values fills slots 0 to 19 and leaves 20 to 29 at zero; a file with 40 values has its
		// last 10 ignored.
		if (serializedUnlockValues!=null) {
			for (int i=0; i<serializedUnlockValues.Count; i++) {
				if (unlockValues.Count>i) {
					unlockValues[i] = serializedUnlockValues[i];
				}
			}
		}
		// adsRemoved is cleared whenever SolroDex.canBuyIAP() returns false.
		if (adsRemoved) {
			if (!SolroDex.canBuyIAP()) {
				adsRemoved = false;
			}
		}
		thisVersionUnlockCount = unlockCount;
	}
	
	public void Save() {
		// A nonzero checksum is what Load uses to decide whether a file was read.
		checksum = 42;
		thisVersionUnlockCount = unlockCount;
		if (serializedUnlockValues==null) {
			// On a first save the two names refer to the same list object, so later changes to
			// unlockValues show up in the serialized list directly.
			serializedUnlockValues = unlockValues;
		} else {
			for (int i=0; i<unlockValues.Count; i++) {
				if (serializedUnlockValues.Count>i) {
					serializedUnlockValues[i] = unlockValues[i];
				} else {
					serializedUnlockValues.Add(unlockValues[i]);
				}
			}
			// This trims the list to the current unlock count, so fewer entries are stored when
			// the count has shrunk.
			while (serializedUnlockValues.Count>unlockValues.Count) {
				serializedUnlockValues.RemoveAt(unlockValues.Count);
			}
		}
		string kvString = JsonUtility.ToJson(this);
		string path = Path.Combine(Application.persistentDataPath, "savegame.dat");
		File.WriteAllText(path, kvString);
		path = Path.Combine(Application.persistentDataPath, "savegame.backup1");
		string path2 = Path.Combine(Application.persistentDataPath, "savegame.backup2");
		// backup1 still holds the previous save at this point, so copying it first leaves backup2
		// one save older than backup1.
		if (File.Exists(path)) {
			File.Copy(path, path2, true);
		}
		File.WriteAllText(path, kvString);
	}
}
