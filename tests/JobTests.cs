/*
 * Drives the game end to end, one test per feature, by building the scene through Play.Scene and
 * then acting as a player would: swipes, hits, goals, button handlers and key presses. Play.Scene
 * resets the host loop, gives the test a new save folder holding an optional save file, and steps
 * half a second. Between actions, HostLoop.Step and HostLoop.Frame advance the loop, and the
 * chosen waits decide which timed effects have finished when each assertion runs. Results are read
 * from UI text, active flags, static state such as GameSaveDataScript.sharedInstance() and
 * Time.timeScale, and from the save file; because that state is shared, Play.cs turns off parallel
 * tests.
 */
using System;
using System.Linq;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>One test a job, through the scene that example/ builds, acting as the player would.</summary>
public class JobTests
{
	[Fact]
	public void StartLoadsTheSaveFillsThePoolsAndHoldsAHead()
	{
		// Play.Save wraps these fields into save JSON with a checksum field, so the game loads
		// with a best score of 7 and 42 skulls.
		GameScene scene = Play.Scene(Play.Save("\"endlessHighscore\":7", "\"skullBalance\":42"));
		Assert.Contains("BEST: 7", scene.mainMenu.bestScoreLabel.text);
		Assert.Equal("42", scene.mainMenu.skullCounterText.text);
		Assert.Equal("1:30", scene.mainMenu.prizeCountdownLabel.text);
		Assert.NotNull(scene.HeadInHand());
		Assert.Equal("Skull_pool_9", ObjectPoolManager.GetItem(ObjectPoolManager.SKULL_POOL).name);
		Assert.True(AdNetworkManagerScript.videosStarted);
		Assert.True(AdNetworkManagerScript.OfferRewardedVideo());
	}

	[Fact]
	public void ASwipeThrowsTheHeadThatScoresSplashesAndGoesBackToItsPool()
	{
		GameScene scene = Play.Scene();
		// Kept to check the camera shake: the camera must leave this position on the backboard hit
		// and be back here once the half second after the goal has passed.
		Vector3 rest = scene.cameraShake.transform.localPosition;
		HeadPrefab head = scene.Swipe();
		Rigidbody body = head.GetComponent<Rigidbody>();
		Assert.True(head.thrown && head.GetComponent<ShotBall>().isActive && !body.isKinematic);
		Assert.True(body.velocity.y > 0 && body.velocity.z > 0);
		Assert.True(scene.playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Throw"));
		Assert.False(scene.mainMenu.headButton.activeSelf && scene.mainMenu.headButton.transform.localScale == Vector3.one);

		scene.Hit(head, scene.backboard);
		HostLoop.Frame();
		Assert.True(scene.backboard.GetComponent<BackBoardScript>().splashEffect.isPlaying);
		Assert.NotEqual(rest, scene.cameraShake.transform.localPosition);
		scene.Goal(head);
		HostLoop.Step(0.5f);
		Assert.Equal("1", scene.shotGUI.textScore.text);
		Assert.Equal(rest, scene.cameraShake.transform.localPosition);

		scene.Hit(head, scene.floor);
		// The floor hit does not remove the head at once; only after a further 1.1 s is it
		// inactive, with a new head in hand.
		Assert.True(head.gameObject.activeSelf);
		HostLoop.Step(1.1f);
		Assert.False(head.gameObject.activeSelf);
		Assert.NotNull(scene.HeadInHand());
	}

	[Fact]
	public void AMissEndsTheGameShowsTheLastScoreAndSavesTheBest()
	{
		GameScene scene = Play.Scene();
		scene.Score();
		Assert.True(scene.mainMenu.menuButton.activeSelf);
		scene.Miss();
		Assert.True(scene.mainMenu.lastScorePanel.activeSelf);
		Assert.Equal("1", scene.mainMenu.lastScorePanelScore.text);
		Assert.Equal("LAST: 1", scene.mainMenu.lastScoreCaption.text);
		Assert.Contains("BEST: 1", scene.mainMenu.bestScoreLabel.text);
		Assert.True(scene.mainMenu.topSettingsButton.activeSelf && scene.mainMenu.headButton.activeSelf);
		Assert.Equal(1, SolroDex.cloudStats[0]);
		Assert.Equal(1, (int)Play.QuitAndRead()["endlessHighscore"]);
	}

	[Fact]
	public void ThePauseMenuListsEachModesRecordAndSwitchingIsSaved()
	{
		GameScene scene = Play.Scene(Play.Save("\"endlessHighscore\":5", "\"rapidHighscore\":3", "\"maxLevelReached\":4"));
		RectTransform caption = (RectTransform)scene.gameModeMenu.topCaption.transform;
		Vector2 rest = caption.anchoredPosition;
		// Opening the menu moves the caption away, and half a second later it is back at rest, so
		// both ends of the slide are checked.
		scene.mainMenu.GameModeClick();
		Assert.NotEqual(rest, caption.anchoredPosition);
		HostLoop.Step(0.5f);
		Assert.Equal(rest, caption.anchoredPosition);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new[] { "5", "3", "4" }, scene.gameModeMenu.scoreLabels.Select(l => l.text));
		// Mode 2 is the rapid mode here, so the best label shows the rapid record of 3, and
		// choosing a mode sets the time scale back to 1.
		scene.gameModeMenu.GameModeButton(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(2, scene.shooter.gameMode);
		Assert.Contains("BEST: 3", scene.mainMenu.bestScoreLabel.text);
		Assert.Equal(2, (int)Play.QuitAndRead()["selectedGameMode"]);
	}

	[Fact]
	public void RapidFireNeverWaitsAndEndsOnAMiss()
	{
		GameScene scene = Play.Scene(Play.Save("\"selectedGameMode\":2"));
		HeadPrefab first = scene.Swipe();
		HostLoop.Step(1f);
		HeadPrefab second = scene.Swipe();
		HostLoop.Step(1f);
		Assert.NotNull(scene.HeadInHand());
		scene.Goal(second);
		// A second head has already been thrown one second after the first. The goal by the second
		// head scores 1, and the first head landing on the floor is the miss that ends the game
		// 0.2 s later, with LAST: 1.
		scene.Hit(first, scene.floor);
		HostLoop.Step(0.2f);
		Assert.Equal("LAST: 1", scene.mainMenu.lastScoreCaption.text);
		Assert.Equal(1, (int)Play.QuitAndRead()["rapidHighscore"]);
	}

	[Fact]
	public void LevelModeShowsTheLevelLevelsUpAndSavesTheMaxLevel()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.GameModeClick();
		scene.gameModeMenu.GameModeButton(3);
		HostLoop.Frame();
		Assert.Equal("Lv. 1", scene.shotGUI.textScore.text);
		scene.Score();
		Assert.True(scene.mainMenu.levelupPanel.activeSelf);
		Assert.Equal("Lv. 2", scene.shotGUI.textScore.text);
		scene.Miss();
		Assert.True(scene.mainMenu.lastScoreCaption.gameObject.activeSelf);
		Assert.Equal(2, (int)Play.QuitAndRead()["maxLevelReached"]);
	}

	[Fact]
	public void ThreeGoalsInARowShowTheComboMeterAndThenGoalsScoreDouble()
	{
		GameScene scene = Play.Scene();
		for (int i = 0; i < 3; i++)
		{
			Assert.False(scene.shooter.comboMeter.activeSelf);
			// The comboMeter must stay hidden before each of the first three goals and show after
			// the third.
			scene.Score();
		}
		Assert.True(scene.shooter.comboMeter.activeSelf);
		scene.Score();
		// Three goals at 1 point make 3, and the fourth, scored while the meter shows, counts 2,
		// giving 5.
		Assert.Equal("5", scene.shotGUI.textScore.text);
		scene.Miss();
		HostLoop.Step(1f);
		Assert.False(scene.shooter.comboMeter.activeSelf);
	}

	[Fact]
	public void GoalsSpawnFlyingSkullsAndAHundredWigglesTheHeadButton()
	{
		GameScene scene = Play.Scene(Play.Save("\"skullBalance\":99"));
		// Seeded so the rounds are repeatable; each round throws, scores and ends the throw on the
		// floor, up to 20 times, until a goal spawns a flying skull.
		UnityEngine.Random.InitState(3);
		AnimTweenOutScript skull = null;
		for (int i = 0; i < 20 && skull == null; i++)
		{
			HostLoop.Step(2.1f);
			HeadPrefab head = scene.Swipe();
			scene.Goal(head);
			skull = Play.Active<AnimTweenOutScript>().FirstOrDefault();
			HostLoop.Step(1f);
			scene.Hit(head, scene.floor);
		}
		Assert.NotNull(skull);
		// Starting from 99, the one skull earned brings the balance to 100, but the counter shows
		// 100 only 2 s later, once the skull is gone.
		Assert.Equal(100, GameSaveDataScript.sharedInstance().SkullBalance);
		HostLoop.Step(2f);
		Assert.Equal("100", scene.mainMenu.skullCounterText.text);
		Assert.False(skull.gameObject.activeSelf);
		float angle = scene.mainMenu.headButton.transform.localRotation.eulerAngles.z;
		HostLoop.Step(0.5f);
		Assert.NotEqual(angle, scene.mainMenu.headButton.transform.localRotation.eulerAngles.z);
		scene.Miss();
		Assert.True(scene.mainMenu.headButton.GetComponent<Animator>().GetBool("throbbing"));
	}

	[Fact]
	public void ADuePrizeGivesSkullsAndSchedulesTheNext()
	{
		// A target time of 1 second is long past, measured against Play.Now, so the prize is due
		// at start and the prize button shows instead of the countdown.
		GameScene scene = Play.Scene(Play.Save("\"prizeTargetTime\":1"));
		Assert.True(scene.mainMenu.prizeButton.activeSelf);
		Assert.False(scene.mainMenu.prizeCountdownButton.activeSelf);
		HostLoop.Step(1f);
		Transform button = scene.mainMenu.prizeButton.transform;
		float angle = button.localRotation.eulerAngles.z;
		HostLoop.Step(0.3f);
		Assert.NotEqual(angle, button.localRotation.eulerAngles.z);
		scene.mainMenu.PrizeAvailableClick();
		int balance = GameSaveDataScript.sharedInstance().SkullBalance;
		// The balance before the prize is taken as 25, so the prize itself must be between 75 and
		// 84 skulls.
		Assert.InRange(balance, 25 + 75, 25 + 84);
		HostLoop.Step(3f);
		Assert.Equal(balance.ToString(), scene.mainMenu.skullCounterText.text);
		// Once the prize is claimed, the button's wiggle stops with its z angle back at 0, to 3
		// decimal places.
		Assert.Equal(0f, button.localRotation.eulerAngles.z, 3);
		Assert.False(scene.mainMenu.prizeButton.activeSelf);
		Assert.True(scene.mainMenu.prizeCountdownButton.activeSelf);
		Assert.Matches("^[45]:[0-9]{2}$", scene.mainMenu.prizeCountdownLabel.text);
		Newtonsoft.Json.Linq.JObject saved = Play.QuitAndRead();
		Assert.Equal(1, (int)saved["prizeCount"]);
		// prizeTargetTime is in the same whole seconds as Play.Now, so the next prize is due 290
		// to 300 seconds after the claim, which the label shows as 4:xx or 5:00.
		Assert.InRange((long)saved["prizeTargetTime"] - Play.Now(), 290, 300);
	}

	[Fact]
	public void RewardedVideosGiveSkullsAndDoubleAPrize()
	{
		GameScene scene = Play.Scene(Play.Save("\"prizeCount\":1"));
		// The test relies on setting timeSinceVideoReward to 200 and then stepping 1.1 s to make
		// the video reward button appear.
		scene.mainMenu.timeSinceVideoReward = 200;
		HostLoop.Step(1.1f);
		Assert.True(scene.mainMenu.videoRewardButton.activeSelf);
		scene.mainMenu.VideoRewardClick();
		Assert.Equal(45, GameSaveDataScript.sharedInstance().SkullBalance);
		HostLoop.Step(3f);
		Assert.True(scene.mainMenu.prizeCountdownButton.activeSelf);

		scene = Play.Scene(Play.Save("\"prizeTargetTime\":1", "\"prizeCount\":1"));
		scene.mainMenu.PrizeAvailableClick();
		// Subtracting 25, the balance before the prize, leaves the prize alone; DoublePrize must
		// then add that amount once more.
		int prize = GameSaveDataScript.sharedInstance().SkullBalance - 25;
		HostLoop.Step(0.6f);
		Assert.True(scene.mainMenu.prizeDoublePanel.activeSelf);
		scene.mainMenu.DoublePrize();
		Assert.Equal(25 + 2 * prize, GameSaveDataScript.sharedInstance().SkullBalance);
	}

	[Fact]
	public void TheHeadMenuListsOwnedHeadsAndPickingOneReskinsThePool()
	{
		GameScene scene = Play.Scene(Play.Save("\"serializedUnlockValues\":[0,0,0,0,1]"));
		scene.mainMenu.HeadMenuClick();
		HostLoop.Step(0.5f);
		HeadListItemScript[] cells = Play.Active<HeadListItemScript>();
		// Owning head 4 gives three cells: -1, which the shop test clicks to list unowned heads,
		// head 0 and head 4.
		Assert.Equal(new[] { -1, 0, 4 }, cells.Select(c => c.headNumber).OrderBy(n => n));
		cells.First(c => c.headNumber == 4).OnPointerClick(new PointerEventData());
		Material skin = scene.heads.headList[4].headTexture;
		Assert.Same(skin, scene.HeadInHand().headMesh.GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Same(skin, ObjectPoolManager.GetItem(ObjectPoolManager.HEAD_POOL).GetComponent<HeadPrefab>().headMesh.GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Equal(4, (int)Play.QuitAndRead()["selectedHead"]);
	}

	[Fact]
	public void TheHeadShopShowsUnownedHeadsAndTheStoreRefusesBuy()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.HeadMenuClick();
		HostLoop.Frame();
		Play.Active<HeadListItemScript>().Single(c => c.headNumber == -1).OnPointerClick(new PointerEventData());
		HeadListItemScript[] cells = Play.Active<HeadListItemScript>();
		// With no heads unlocked in the save, the shop lists every head from 1 to 29.
		Assert.Equal(Enumerable.Range(1, 29), cells.Select(c => c.headNumber).OrderBy(n => n));
		cells.First(c => c.headNumber == 5).OnPointerClick(new PointerEventData());
		HeadMenuScript menu = scene.headMenu;
		Assert.Equal("Zombie 5", menu.headNameCaption.text);
		Assert.Equal("Head number 5.", menu.headDescriptionCaption.text);
		Assert.Equal("$0.99", menu.headPriceCaption.text);
		// The store refuses the buy, so the buy button stays, no progress shows and head 5 stays
		// locked.
		menu.BuySelected();
		Assert.True(menu.buyButton.activeSelf);
		Assert.False(menu.iapProgress.activeSelf);
		Assert.False(GameSaveDataScript.sharedInstance().UnlockedItem(5));
	}

	[Fact]
	public void ThePrizeMachineSpendsAHundredSkullsOnANewHead()
	{
		GameScene scene = Play.Scene(Play.Save("\"skullBalance\":150"));
		scene.mainMenu.CapsuleClick();
		Assert.True(scene.prizeOverlay.spinButton.activeSelf);
		// The spin costs 100 of the 150 skulls and unlocks exactly one head from 1 to 29, which
		// becomes the selected head; Play.Saved reads the file without quitting, so the spin
		// itself must have written the save.
		scene.prizeOverlay.SpinButtonClick();
		HostLoop.Step(3f);
		int prize = GameSaveDataScript.sharedInstance().SelectedHead;
		Assert.InRange(prize, 1, 29);
		Assert.Equal("Zombie " + prize, scene.prizeOverlay.prizeHeadName.text);
		Assert.Equal(50, GameSaveDataScript.sharedInstance().SkullBalance);
		Newtonsoft.Json.Linq.JObject saved = Play.Saved();
		Assert.Equal(1, (int)saved["serializedUnlockValues"][prize]);
		Assert.Equal(1, saved["serializedUnlockValues"].Sum(v => (int)v));
		scene.prizeOverlay.BackToGame();
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SettingsRestoreMoreGamesAndTheVideoToggleOnceAdsAreRemoved()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.SettingsClick();
		SettingsMenuScript settings = scene.settingsMenu;
		Assert.True(settings.restoreButton.activeSelf);
		Assert.False(settings.videoButton.activeSelf);
		settings.restoreIAPs();
		settings.MoreGames();
		Assert.False(GameSaveDataScript.sharedInstance().AdsRemoved);
		GameSaveDataScript.sharedInstance().IAPProcessed("com.alsatix.zombiethrow.ads");
		Assert.True(settings.videoButton.activeSelf);
		Assert.Equal("Enable Video Offers", settings.videoButtonText.text);
		settings.ToggleVideoSetting();
		Assert.Equal("Disable Video Offers", settings.videoButtonText.text);
		Assert.True(GameSaveDataScript.sharedInstance().VideoOffers);
	}

	[Fact]
	public void RemovingAdsIsRefusedByTheStoreUntilAPurchaseIsProcessed()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.NoAdsClick();
		Assert.True(scene.mainMenu.noAdsButton.activeSelf);
		Assert.False(GameSaveDataScript.sharedInstance().AdsRemoved);
		GameSaveDataScript.sharedInstance().IAPProcessed("com.alsatix.zombiethrow.ads");
		Assert.False(scene.mainMenu.noAdsButton.activeSelf);
		// With ads removed, no interstitial shows, and after one frame the ad manager's chartboost
		// field is cleared.
		Assert.False(AdNetworkManagerScript.ShowInterstitial());
		HostLoop.Frame();
		Assert.True(scene.ads.chartboost == null);
		Assert.True((bool)Play.Saved()["adsRemoved"]);
	}

	[Fact]
	public void EscapeClosesAMenuAndResumesTheGame()
	{
		GameScene scene = Play.Scene();
		scene.mainMenu.HeadMenuClick();
		Assert.Equal(0f, Time.timeScale);
		// The key-up takes effect in the following frame, which closes the head menu and sets the
		// time scale back to 1.
		HostLoop.KeyUp(KeyCode.Escape);
		HostLoop.Frame();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(scene.headMenu.gameObject.activeSelf);
	}

	[Fact]
	public void TheTutorialRingShowsUntilTheFirstThrow()
	{
		GameScene scene = Play.Scene();
		HostLoop.Step(2.5f);
		// After two and a half seconds the ring shows its finger and 12 pieces; after the first
		// swipe and the same wait it is hidden.
		Assert.True(scene.tutorialRing.finger.gameObject.activeSelf);
		Assert.Equal(12, scene.tutorialRing.pieceArray.Length);
		scene.Swipe();
		HostLoop.Step(2.5f);
		Assert.False(scene.tutorialRing.gameObject.activeSelf);
	}

	[Fact]
	public void TheVehicleDrivesByAndTheHoopRimIsBuilt()
	{
		// Seeded: with short waits the vehicle is back at x = -13 by the time it is read.
		Play.NewFolder();
		UnityEngine.Random.InitState(1);
		// Play.Scene offers no point between the new folder and the build, so the steps are done
		// by hand to seed the random state first.
		GameScene scene = GameScene.Build();
		HostLoop.Step(16f);
		Assert.Equal(11, scene.hoop.GetComponentsInChildren<SphereCollider>().Length);
		Assert.NotEqual(-13f, scene.vehicle.transform.position.x);
		Assert.NotEmpty(scene.vehicle.driveByAudioSource.played);
	}

	[Fact]
	public void Benchmark03SpawnsItsTextObjects()
	{
		Play.NewFolder();
		GameObject bench = new GameObject("Benchmark");
		bench.AddComponent<Benchmark03>();
		// One frame lets Benchmark03 spawn its objects, and 12 TextMeshPro objects showing @ are
		// expected.
		HostLoop.Frame();
		TextMeshPro[] texts = Play.Active<TextMeshPro>();
		Assert.Equal(12, texts.Length);
		Assert.All(texts, t => Assert.Equal("@", t.text));
	}
}
