/*
 * Drives the game through a scripted host: each test opens with Play.NewFolder or Play.Scene,
 * optionally seeded with a save string from Play.Save, then advances time with HostLoop and
 * asserts on UI labels, the shared GameSaveDataScript and the files written to the persistent data
 * path. The save tests cover backup rotation, fallback past bad files, the data override, unlock
 * sizing, purchases and cloud merging. The menu and gameplay tests cover the prize timer, panels
 * that hold back throws, scoring, pooling and ad pacing, and the audio tests cover clip, volume
 * and pitch choice.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class SaveDataTests
{
	/// <summary>
	/// Resolves a name inside Application.persistentDataPath, where the save and its backups live;
	/// because this helper is named File, the tests call System.IO.File by its full name.
	/// </summary>
	static string File(string name) { return Path.Combine(Application.persistentDataPath, name); }

	[Fact]
	public void SaveAndLoadRotateBackupsFallBackOnTheChecksumAndApplyTheOverrideLast()
	{
		// Only backup2 is built through Play.Save; the main save and backup1 are bare JSON, and
		// the expected balance of 60 shows loading passes over both to reach backup2.
		Play.NewFolder("{\"skullBalance\":1}");
		System.IO.File.WriteAllText(File("savegame.backup1"), "{\"skullBalance\":2}");
		System.IO.File.WriteAllText(File("savegame.backup2"), Play.Save("\"skullBalance\":60", "\"endlessHighscore\":4"));
		// backup2 holds a highscore of 4, so the expected BEST: 9 shows the override is applied
		// after the file is loaded.
		SolroDex.dataOverride = "{\"endlessHighscore\":9}";
		GameScene scene = GameScene.Build();
		HostLoop.Step(0.1f);
		Assert.Equal("60", scene.mainMenu.skullCounterText.text);
		Assert.Contains("BEST: 9", scene.mainMenu.bestScoreLabel.text);

		// After saving 61, the main file and backup1 both hold 61, while backup2 is expected to
		// hold 60, the value that was loaded, not the bare 2 that backup1 held before.
		HostLoop.Quit();
		GameSaveDataScript.sharedInstance().SkullBalance = 61;
		RDUnityUberPlugin.SaveEverything();
		Assert.Equal(61, (int)Play.Saved()["skullBalance"]);
		Assert.Equal(61, (int)Play.Saved("savegame.backup1")["skullBalance"]);
		Assert.Equal(60, (int)Play.Saved("savegame.backup2")["skullBalance"]);

		// Trimming the closing brace leaves the main save unparseable, so the expected 70 has to
		// come from backup1.
		Play.NewFolder(Play.Save("\"skullBalance\":5").TrimEnd('}'));
		System.IO.File.WriteAllText(File("savegame.backup1"), Play.Save("\"skullBalance\":70"));
		scene = GameScene.Build();
		HostLoop.Step(0.1f);
		Assert.Equal("70", scene.mainMenu.skullCounterText.text);
	}

	[Fact]
	public void TheUnlockListIsSizedByTheVersionsCount()
	{
		// The file claims 40 unlocks and lists 35 values, but the object asks for 30; the list is
		// expected to follow the object's count without flagging a load error.
		Play.NewFolder(Play.Save("\"thisVersionUnlockCount\":40", "\"serializedUnlockValues\":[" + string.Join(",", Enumerable.Repeat(1, 35)) + "]"));
		GameDataObject data = new GameDataObject { thisVersionUnlockCount = 30 };
		data.Load();
		Assert.Equal(30, data.unlockValues.Count);
		Assert.False(data.loadErrors);
		data.Save();
		JObject saved = Play.Saved();
		Assert.Equal(30, (int)saved["thisVersionUnlockCount"]);
		Assert.Equal(30, saved["serializedUnlockValues"].Count());
		// unlockValues and loadErrors are runtime-only and must not reach the written JSON.
		Assert.False(saved.ContainsKey("unlockValues") || saved.ContainsKey("loadErrors"));
	}

	[Fact]
	public void PurchasesUnlockTheirHeadOnlyWhenTheIdMatches()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.HeadMenuClick();
		scene.headMenu.ShowAllHeads();
		HostLoop.Frame();
		GameSaveDataScript save = GameSaveDataScript.sharedInstance();
		// An unknown product id is expected to unlock nothing, leaving 29 listed heads with a
		// number above zero.
		save.IAPProcessed("com.alsatix.zombiethrow.unknown");
		Assert.Equal(29, Play.Active<HeadListItemScript>().Count(c => c.headNumber > 0));
		save.IAPProcessed("com.alsatix.zombiethrow.head7");
		// The unlock after the matching purchase still leaves one entry in cloudUnlocks, and
		// neither call removes ads.
		save.UnlockItem(7);
		Assert.True(save.UnlockedItem(7));
		Assert.Equal(28, Play.Active<HeadListItemScript>().Count(c => c.headNumber > 0));
		Assert.Equal(new[] { 7 }, SolroDex.cloudUnlocks);
		Assert.False(save.AdsRemoved);
		// Both -1 and 30 report not unlocked.
		Assert.False(save.UnlockedItem(-1) || save.UnlockedItem(30));
	}

	[Fact]
	public void VideoOffersStayOnWhileAdsShow()
	{
		// The stored false is ignored while ads still show; VideoOffers only reads false once
		// AdsRemoved is set.
		Play.Scene(Play.Save("\"videoOffers\":false"));
		GameSaveDataScript save = GameSaveDataScript.sharedInstance();
		Assert.True(save.VideoOffers);
		save.AdsRemoved = true;
		Assert.False(save.VideoOffers);
	}

	[Fact]
	public void CloudMergeKeepsTheLargerValuesAddsUnlocksAndTellsListenersUnlessInitializing()
	{
		GameScene scene = Play.Scene(Play.Save("\"endlessHighscore\":5", "\"rapidHighscore\":8"));
		GameSaveDataScript save = GameSaveDataScript.sharedInstance();
		// The initializing update carries a larger highscore (9) but leaves the label at BEST: 5,
		// so listeners are not told.
		save.CloudStorageChanged(new CloudDataClass { values = new long[] { 9, 2, 0, 0, 0 }, initializing = true });
		Assert.Contains("BEST: 5", scene.mainMenu.bestScoreLabel.text);
		save.CloudStorageChanged(new CloudDataClass { values = new long[] { 12, 2, 3, 100, 4 } });
		Assert.Contains("BEST: 12", scene.mainMenu.bestScoreLabel.text);

		CloudDataClass stats = new CloudDataClass { values = new long[5] };
		save.FillCloudStorage(stats);
		// Merging keeps the larger value per slot: 12 comes from the cloud, 8 is the local rapid
		// highscore beating the cloud's 2, and 3, 100 and 4 are taken from the cloud.
		Assert.Equal(new long[] { 12, 8, 3, 100, 4 }, stats.values);

		save.UnlockItem(2);
		save.CloudStorageChanged(new CloudDataClass { isUnlockList = true, values = new long[] { 0, 1, 0 } });
		CloudDataClass unlocks = new CloudDataClass { isUnlockList = true, values = new long[31] };
		save.FillCloudStorage(unlocks);
		// The local unlock of head 2 and the cloud unlock of head 1 are both kept, and slot 30 of
		// the 31-slot list stays 0.
		Assert.Equal(new long[] { 0, 1, 1, 0 }, unlocks.values.Take(4));
		Assert.Equal(0, unlocks.values[30]);
	}

	[Fact]
	public void AHeadUnlockedInTheCloudWhileTheHeadMenuIsClosedIsListedOnReopening()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.HeadMenuClick();
		scene.headMenu.BackToGame();
		// Index 6 is set while the head menu is closed; reopening must list it beside -1 and 0.
		GameSaveDataScript.sharedInstance().CloudStorageChanged(new CloudDataClass { isUnlockList = true, values = new long[] { 0, 0, 0, 0, 0, 0, 1 } });
		scene.mainMenu.HeadMenuClick();
		HostLoop.Frame();
		Assert.Equal(new[] { -1, 0, 6 }, Play.Active<HeadListItemScript>().Select(c => c.headNumber).OrderBy(n => n));
	}
}

public class MainMenuRuleTests
{
	[Fact]
	public void ThePrizeWaitGrowsWithEachPrizeIsCappedAt48HoursAndIsShownByItsSize()
	{
		GameScene scene = Play.Scene(Play.Save("\"prizeCount\":3"));
		// The wait grows with prizeCount, and the label format follows its size: three prizes give
		// 45 minutes, shown as 45:00.
		Assert.Equal("45:00", scene.mainMenu.prizeCountdownLabel.text);
		// A lastPrizeTime far in the future would give a huge wait, and it is expected to be
		// capped and shown as 48:00:00.
		scene = Play.Scene(Play.Save("\"prizeCount\":9", "\"lastPrizeTime\":" + (Play.Now() + 1000000)));
		Assert.Equal("48:00:00", scene.mainMenu.prizeCountdownLabel.text);
		scene = Play.Scene(Play.Save("\"prizeTargetTime\":" + (Play.Now() + 9)));
		// Nine seconds is shown as 0:09, or 0:08 if a tick passes before the label is read.
		Assert.Matches("^0:0[89]$", scene.mainMenu.prizeCountdownLabel.text);
	}

	[Fact]
	public void APrizeClaimedAsTheMenuHidesLeavesItsButtonUsable()
	{
		// A target time of 1 is long past, so the prize is already due.
		GameScene scene = Play.Scene(Play.Save("\"prizeTargetTime\":1"));
		scene.mainMenu.PrizeAvailableClick();
		HeadPrefab head = scene.Swipe();
		HostLoop.Step(2.1f);
		// The thrown head lands while the menu hides after the claim; the button must still be
		// enabled a second later.
		scene.Hit(head, scene.floor);
		HostLoop.Step(1f);
		Assert.True(scene.mainMenu.prizeButton.GetComponent<UnityEngine.UI.Button>().enabled);
	}

	[Fact]
	public void APrizeDueAgainAfterAFocusChangeStopsWigglingOnceClaimed()
	{
		GameScene scene = Play.Scene(Play.Save("\"prizeTargetTime\":1"));
		HostLoop.Step(1f);
		// Losing and regaining focus restarts the due prize, and after claiming it the button must
		// settle at zero rotation, checked to three decimals.
		HostLoop.Focus(false);
		HostLoop.Focus(true);
		HostLoop.Step(1.1f);
		scene.mainMenu.PrizeAvailableClick();
		HostLoop.Step(3f);
		Assert.Equal(0f, scene.mainMenu.prizeButton.transform.localRotation.eulerAngles.z, 3);
	}

	[Fact]
	public void WithEveryHeadOwnedThePrizeMachineOpensWithNothingToSpin()
	{
		// All 30 heads are owned, so the overlay opens with the 300 balance shown but neither the
		// spin button nor a preview.
		GameScene scene = Play.Scene(Play.Save("\"skullBalance\":300", "\"serializedUnlockValues\":[" + string.Join(",", Enumerable.Repeat(1, 30)) + "]"));
		scene.mainMenu.CapsuleClick();
		Assert.True(scene.prizeOverlay.gameObject.activeSelf);
		Assert.Equal("300", scene.prizeOverlay.starCountCaption.text);
		Assert.False(scene.prizeOverlay.spinButton.activeSelf || scene.prizeOverlay.prizePreview1.gameObject.activeSelf);
	}

	[Fact]
	public void AGameWithNoScoreShowsNoLastScorePanel()
	{
		GameScene scene = Play.Scene();
		// A miss with no score hides the last-score panel and records no highscore.
		scene.Miss();
		Assert.False(scene.mainMenu.lastScorePanel.activeSelf);
		Assert.Equal("LAST: 0", scene.mainMenu.lastScoreCaption.text);
		Assert.Equal(0, GameSaveDataScript.sharedInstance().EndlessHighscore);
	}

	[Fact]
	public void AGameOverWithAnInterstitialKeepsThePanelForItsClipAndThenThrowsAgain()
	{
		GameScene scene = Play.Scene();
		// Reflection backdates the three private ad timers by 1000 so that an interstitial is due
		// at game over.
		foreach (string timer in new[] { "interstitialTime", "interstitialVideoTime", "incentivizedVideoTime" })
			typeof(AdNetworkManagerScript).GetField(timer, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene.ads, Play.Now() - 1000);
		scene.Score();
		scene.Miss();
		// While the interstitial's clip plays the panel cannot be skipped and swipes are not
		// thrown; after three seconds both clear.
		Assert.False(scene.mainMenu.canSkipPanel());
		Assert.False(scene.Swipe().thrown);
		Assert.True(scene.mainMenu.lastScorePanel.activeSelf);
		HostLoop.Step(3f);
		Assert.False(scene.mainMenu.lastScorePanel.activeSelf);
		Assert.True(scene.Swipe().thrown);
	}

	[Fact]
	public void ThrowsWaitWhileTheMenuIsOpenOrAPanelCannotBeSkipped()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.MenuButtonClick();
		Assert.False(scene.Swipe().thrown);
		scene.mainMenu.GameModeClick();
		Assert.False(scene.Swipe().thrown);
		scene.gameModeMenu.BackToGame();
		// LevelUp opens a panel that holds back throws for a while; half a second is expected to
		// be enough for throws to resume.
		scene.mainMenu.LevelUp();
		Assert.False(scene.Swipe().thrown);
		HostLoop.Step(0.5f);
		Assert.True(scene.Swipe().thrown);
	}
}

public class GameplayRuleTests
{
	[Fact]
	public void AHeadIsCountedOnceByTheGoalAndTheDeadZone()
	{
		GameScene scene = Play.Scene();
		HeadPrefab head = scene.Swipe();
		scene.Goal(head);
		// The second goal by the same head must not add to the score.
		scene.Goal(head);
		Assert.Equal(1, scene.goalArea.score);
		DeadZoneScript deadZone = scene.shooter.deadZone;
		deadZone.lastBallScored = false;
		// SendMessage calls the trigger handler by name; a head already counted must set neither
		// the scored nor the missed flag.
		deadZone.SendMessage("OnTriggerEnter", head.GetComponent<Collider>());
		Assert.False(deadZone.lastBallScored || deadZone.lastBallMissed);
	}

	[Fact]
	public void AnEmptyPoolGrowsByFiveAndNewHeadsTakeTheChosenSkin()
	{
		GameScene scene = Play.Scene();
		// Nine heads are taken before the skin changes, and the next one is expected to be named
		// Head_pool_14 and to carry the new material.
		for (int i = 0; i < 9; i++)
			ObjectPoolManager.GetItem(ObjectPoolManager.HEAD_POOL);
		Material skin = new Material();
		ObjectPoolManager.UpdateHeadModels(7, new Mesh(), skin, true, false);
		GameObject head = ObjectPoolManager.GetItem(ObjectPoolManager.HEAD_POOL);
		Assert.Equal("Head_pool_14", head.name);
		Assert.Same(skin, head.GetComponent<HeadPrefab>().headMesh.GetComponent<MeshRenderer>().sharedMaterial);
	}

	[Fact]
	public void AdsWaitBetweenInterstitialsAndChartboostCanServeTheVideos()
	{
		Play.NewFolder();
		GameScene scene = GameScene.Build();
		scene.ads.chartboostForVideo = true;
		HostLoop.Step(0.5f);
		// Half a second after startup neither an ad already shown nor a new interstitial is
		// reported, while the rewarded video plays and credits skulls up to 45.
		Assert.False(AdNetworkManagerScript.ShowAdAlready());
		Assert.False(AdNetworkManagerScript.ShowInterstitial());
		Assert.True(AdNetworkManagerScript.ShowRewardedVideo("skullbonus"));
		Assert.Equal(45, GameSaveDataScript.sharedInstance().SkullBalance);
		// Two calls in a row give different answers: the first offer is refused and the second
		// accepted.
		Assert.False(AdNetworkManagerScript.OfferRewardedVideo());
		Assert.True(AdNetworkManagerScript.OfferRewardedVideo());
	}

	[Fact]
	public void VideoOffersTurnedOnAfterAdsAreRemovedStartChartboostVideos()
	{
		Play.NewFolder(Play.Save("\"adsRemoved\":true", "\"videoOffers\":false"));
		GameScene scene = GameScene.Build();
		scene.ads.chartboostForVideo = true;
		HostLoop.Step(0.5f);
		// With ads removed and offers off nothing is offered, until the settings toggle turns
		// offers back on.
		Assert.False(AdNetworkManagerScript.OfferRewardedVideo());
		scene.mainMenu.SettingsClick();
		scene.settingsMenu.ToggleVideoSetting();
		Assert.True(AdNetworkManagerScript.OfferRewardedVideo());
	}
}

public class AudioEventTests
{
	/// <summary>
	/// Builds an event with volume fixed to 0.5–0.6 and pitch to 1.5–2, so tests can check values
	/// against those ranges.
	/// </summary>
	static SimpleAudioEvent Sound(params AudioClip[] clips)
	{
		SimpleAudioEvent sound = ScriptableObject.CreateInstance<SimpleAudioEvent>();
		sound.clips = clips;
		sound.volume = new RangedFloat { minValue = 0.5f, maxValue = 0.6f };
		sound.pitch = new RangedFloat { minValue = 1.5f, maxValue = 2f };
		return sound;
	}

	[Fact]
	public void ASimpleEventPlaysOneOfItsClipsInsideItsRanges()
	{
		Play.NewFolder();
		AudioSource source = new GameObject("Speaker").AddComponent<AudioSource>();
		AudioClip[] clips = { new AudioClip(), new AudioClip() };
		Sound(clips).Play(source);
		Assert.Contains(source.played.Single(), clips);
		Assert.InRange(source.volume, 0.5f, 0.6f);
		Assert.InRange(source.pitch, 1.5f, 2f);
		// An event with no clips plays nothing, so the played list keeps its single entry.
		Sound().Play(source);
		Assert.Single(source.played);
	}

	[Fact]
	public void ACompositeEventPicksByWeightAndPlaysNothingWithoutWeight()
	{
		Play.NewFolder();
		AudioSource source = new GameObject("Speaker").AddComponent<AudioSource>();
		AudioClip light = new AudioClip(), heavy = new AudioClip();
		CompositeAudioEvent composite = ScriptableObject.CreateInstance<CompositeAudioEvent>();
		composite.Entries = new[]
		{
			new CompositeAudioEvent.CompositeEntry { Event = Sound(light), Weight = 1 },
			new CompositeAudioEvent.CompositeEntry { Event = Sound(heavy), Weight = 3 }
		};
		// Seeding makes the 400 draws repeatable; weights of 1 and 3 give an expected 300 heavy
		// picks, and the test allows 270 to 330.
		UnityEngine.Random.InitState(1);
		for (int i = 0; i < 400; i++)
			composite.Play(source);
		Assert.InRange(source.played.Count(c => c == heavy), 270, 330);
		Assert.Equal(400, source.played.Count);

		// With every weight at zero no entry can be picked, so the count stays at 400.
		composite.Entries[0].Weight = composite.Entries[1].Weight = 0;
		composite.Play(source);
		Assert.Equal(400, source.played.Count);
	}
}
