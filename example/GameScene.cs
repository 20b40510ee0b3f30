// The host's part: builds in code what the game's scene and prefabs hold, with every src/
// component wired as the editor would, and acts as the player's touches and the physics engine.
// The art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds handles on the wired components, and its last methods drive touches and collisions through
/// them. Create is private and an instance made with new has every field null, so Build is how
/// callers get a usable scene.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Heads makes this many entries, and Create and HeadMenu pass the same value to
	/// saveData.unlockCount and headMenu.headCount, so the three always agree.
	/// </summary>
	public const int HeadCount = 30;

	public GameObject root, floor, backboard, hoop;
	public ShakeScript cameraShake;
	public Shooter shooter;
	public Animator playerAnimator;
	public MainMenuScript mainMenu;
	public GoalArea goalArea;
	public GameSaveDataScript saveData;
	public AdNetworkManagerScript ads;
	public HeadMenuScript headMenu;
	public PrizeOverlayScript prizeOverlay;
	public GameModeMenuScript gameModeMenu;
	public SettingsMenuScript settingsMenu;
	public ShotGUI shotGUI;
	public TutorialRingScript tutorialRing;
	public RVScript vehicle;
	public HeadCollection heads;
	public GameObject headPrefab;

	/// <summary>
	/// One AudioSource on the root, shared by the main menu's clicks, the settings and head menus,
	/// and every Panel's appear and disappear sounds.
	/// </summary>
	AudioSource sfx;
	/// <summary>
	/// Every Label gets this font, so it must be set before Menus runs.
	/// </summary>
	TMP_FontAsset font;

	/// <summary>Builds the scene under an inactive root and then activates it, so every Awake sees wired fields.</summary>
	public static GameScene Build()
	{
		GameScene scene = new GameScene();
		scene.Create();
		scene.root.SetActive(true);
		return scene;
	}

	void Create()
	{
		root = new GameObject("Scene");
		// Every object built below is parented under this root, so this one call keeps all their
		// components asleep until Build activates the root with every field already assigned.
		root.SetActive(false);
		font = ScriptableObject.CreateInstance<TMP_FontAsset>();
		// Range(32, 95) yields the codes 32 through 126, the printable ASCII characters, so plain
		// ASCII label text has a glyph.
		font.characters = string.Concat(Enumerable.Range(32, 95).Select(c => (char)c));
		sfx = Source(root);
		heads = Heads();
		// Head 0 has a null iap, so the filter skips it and the other 29 heads get a price under
		// their product id.
		foreach (HeadClass head in heads.headList.Where(h => h.iap != null))
			RDUnityUberPlugin.prices[head.iap] = "$0.99";

		GameObject cam = Child(root, "Main Camera");
		cam.AddComponent<Camera>();
		cam.transform.localPosition = new Vector3(0, 1.6f, -4f);
		cameraShake = cam.AddComponent<ShakeScript>();

		GameObject canvas = UI(root, "Canvas");
		mainMenu = canvas.AddComponent<MainMenuScript>();

		// The court: the moving goals carry the hoop, its goal trigger and the backboard.
		GameObject goals = Child(root, "MovingGoals");
		// MainMenuScript owns the goals' Animator, and Shooter.SpawnHead copies it onto each head
		// it spawns as goalAnimator.
		mainMenu.movingGoals = goals.AddComponent<Animator>();
		hoop = Child(goals, "Hoop");
		hoop.AddComponent<GoalHoop>().hoopMaterial = new PhysicMaterial();
		GameObject goalTrigger = Child(goals, "GoalTrigger");
		// A trigger, not a solid collider: GoalArea is meant to receive OnTriggerEnter here, and
		// Goal sends that message by hand.
		goalTrigger.AddComponent<SphereCollider>().isTrigger = true;
		goalArea = goalTrigger.AddComponent<GoalArea>();
		goalArea.psStar = Child(goalTrigger, "Stars").AddComponent<ParticleSystem>();
		goalArea.mainMenu = mainMenu;
		goalArea.audioSource = Source(goalTrigger);
		goalArea.scoreSound = Sound("score");
		backboard = Child(goals, "Backboard");
		backboard.AddComponent<BackBoardScript>().splashEffect = Child(backboard, "Splash").AddComponent<ParticleSystem>();
		floor = Child(root, "Floor");
		GameObject deadZone = Child(root, "DeadZone");
		deadZone.AddComponent<SphereCollider>().isTrigger = true;

		// The player rig.
		GameObject dolly = Child(root, "PlayerDolly");
		GameObject stage = Child(root, "Stage");
		GameObject player = Child(dolly, "Player");
		playerAnimator = player.AddComponent<Animator>();
		// One state named Throw, whose 1 s clip fires StageTrigger at 0.9 s; Shooter.Throw plays
		// this state from its start on every throw.
		playerAnimator.AddState("Throw", Clip(1f, ("StageTrigger", 0.9f)));
		player.AddComponent<SkinnedMeshRenderer>();
		AnimationTriggers triggers = player.AddComponent<AnimationTriggers>();
		triggers.stage = stage.AddComponent<Animator>();
		triggers.playerDolly = dolly;
		triggers.mainMenu = mainMenu;
		// Shooter lives on the dolly, so menu.playerDolly in Menus is this same object.
		shooter = dolly.AddComponent<Shooter>();
		triggers.shooter = shooter;
		shooter.deadZone = deadZone.AddComponent<DeadZoneScript>();
		shooter.mainMenu = mainMenu;
		shooter.shakeScript = cameraShake;
		shooter.secondaryAudio = Source(dolly);
		shooter.baseZombieAudio = Source(player);
		shooter.spawnPoint = Child(dolly, "SpawnPoint").transform;
		// 1.5 up and 0.5 forward of the dolly; SpawnHead takes each head from the pool at this
		// point.
		shooter.spawnPoint.localPosition = new Vector3(0, 1.5f, 0.5f);
		shooter.playerAnimator = playerAnimator;
		// Shooter copies these three objects onto every head it spawns, because HeadPrefab clears
		// them when it returns to the pool.
		shooter.boardObject = backboard;
		shooter.groundObject = floor;
		shooter.hoopObject = hoop;

		GameObject pools = Child(root, "ObjectPoolManager");
		GameObject skullPrefab = SkullPrefab();
		headPrefab = HeadPrefab();
		// Shooter.SpawnHead draws heads from this manager through HEAD_POOL. Both prefabs are
		// inactive and have no parent, so they never run themselves.
		pools.AddComponent<ObjectPoolManager>().poolPrefabs = new[] { headPrefab, skullPrefab };

		GameObject save = Child(root, "GameSaveData");
		saveData = save.AddComponent<GameSaveDataScript>();
		saveData.unlockCount = HeadCount;
		saveData.iapLookupList = heads;

		GameObject adObject = Child(root, "AdNetworkManager");
		GameObject chartboost = Child(root, "Chartboost");
		chartboost.SetActive(false);
		ads = adObject.AddComponent<AdNetworkManagerScript>();
		ads.chartboost = chartboost;
		ads.notifyVideoRewards = new List<GameObject> { canvas };
		adObject.AddComponent<UnityAdsInitializer>();

		// Order matters here. Menus wires shooter, goalArea and skullPrefab, so these must already
		// exist. Menus also creates gameModeMenu, settingsMenu and headMenu, which the lines below
		// read.
		Menus(canvas, skullPrefab);
		player.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material();
		// This can only run after Menus, because headMenu is null until HeadMenu assigns it.
		headMenu.bodyModel = player.GetComponent<SkinnedMeshRenderer>();

		// Each list names the objects to tell about a change. The canvas is on both the high-score
		// and the ad-removal lists.
		saveData.notifyHighScoreChanges = new List<GameObject> { canvas, gameModeMenu.gameObject };
		saveData.notifyUnlockChanges = new List<GameObject> { headMenu.gameObject };
		saveData.notifyIAPProcess = new List<GameObject> { headMenu.gameObject };
		saveData.notifyAdRemoval = new List<GameObject> { canvas, settingsMenu.gameObject };

		GameObject rv = Child(root, "Vehicle");
		rv.transform.localPosition = new Vector3(-13f, 0, 8f);
		// The vehicle stands at (-13, 0, 8), turned 90 degrees about the vertical axis.
		rv.transform.localRotation = Quaternion.Euler(0, 90f, 0);
		vehicle = rv.AddComponent<RVScript>();
		vehicle.driveByAudioSource = Source(rv);
		vehicle.driveBySound = Sound("driveBy");
	}

	void Menus(GameObject canvas, GameObject skullPrefab)
	{
		MainMenuScript menu = mainMenu;
		menu.shooterScript = shooter;
		menu.goalAreaScript = goalArea;
		menu.playerDolly = shooter.gameObject;
		menu.clickAudioSource = sfx;
		menu.clickSound = Sound("click");
		menu.skullCredit = Sound("skullCredit");
		menu.skullSpawn = Sound("skullSpawn");
		menu.skullMultiSpawn = Sound("skullMultiSpawn");
		menu.levelupSound = Sound("levelup");
		menu.skullRewardPrefab = skullPrefab;
		menu.gameModeSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };

		// The numbers give the button's anchored position on the canvas. The true flag adds an
		// Animator as well.
		menu.headButton = Button(canvas, "HeadButton", -400, 600, true);
		menu.capsuleButton = Button(canvas, "CapsuleButton", -400, 450);
		GameObject modeButton = Button(canvas, "GameModeButton", -400, 300);
		menu.gameModeButtonImage = modeButton.GetComponent<Image>();
		menu.bottomSettingsButton = Button(canvas, "BottomSettingsButton", -400, 150);
		menu.topSettingsButton = Button(canvas, "TopSettingsButton", 400, 800);
		menu.prizeCountdownButton = Button(canvas, "PrizeCountdownButton", 400, 600);
		menu.noAdsButton = Button(canvas, "NoAdsButton", 400, 450);
		// These three start inactive and reuse spots taken by active buttons: MenuButton uses
		// TopSettingsButton's (400, 800), and PrizeButton and VideoRewardButton use
		// PrizeCountdownButton's (400, 600). At first only the active button in each spot shows.
		menu.menuButton = Inactive(Button(canvas, "MenuButton", 400, 800));
		menu.prizeButton = Inactive(Button(canvas, "PrizeButton", 400, 600, true));
		menu.videoRewardButton = Inactive(Button(canvas, "VideoRewardButton", 400, 600));
		// Only the buttons that start active go into these lists. The cast to RectTransform holds
		// because Button builds on UI, which creates its object with a RectTransform.
		menu.activeLeftButtons = new[] { menu.headButton, menu.capsuleButton, modeButton, menu.bottomSettingsButton }.Select(b => (RectTransform)b.transform).ToArray();
		menu.activeRightButtons = new[] { menu.topSettingsButton, menu.prizeCountdownButton, menu.noAdsButton }.Select(b => (RectTransform)b.transform).ToArray();
		menu.prizeCountdownLabel = Label(menu.prizeCountdownButton, "Countdown");
		menu.bestScoreLabel = Label(canvas, "BestScore");
		shooter.scoreLabel = Inactive(UI(canvas, "ScoreLabel"));
		menu.lastScoreCaption = Label(canvas, "LastScoreCaption");
		menu.levelProgressCaption = Label(canvas, "LevelProgress");
		menu.levelProgressCaption.gameObject.SetActive(false);
		GameObject skullCounter = UI(canvas, "SkullCounter");
		menu.skullCounterImage = UI(skullCounter, "SkullImage");
		menu.skullCounterText = Label(skullCounter, "SkullCount");

		// The clip lasts 3 s. It fires EnteringFrame at 0.1 s, LeavingFrame at 2.8 s and
		// AnimationComplete at 3 s, and each event calls the method with its name.
		menu.lastScorePanel = Panel(canvas, "LastScorePanel", "LastScoreAnimation", Clip(3f, ("EnteringFrame", 0.1f), ("LeavingFrame", 2.8f), ("AnimationComplete", 3f)));
		menu.lastScorePanelScore = Label(menu.lastScorePanel, "Score");
		// Same event pattern on a 2 s clip: EnteringFrame at 0.2 s, LeavingFrame at 1.8 s and the
		// end at 2 s. The 5 s prize panel below uses 0.2 s and 4.8 s.
		menu.levelupPanel = Inactive(Panel(canvas, "LevelUpPanel", "LevelUpAnimation", Clip(2f, ("EnteringFrame", 0.2f), ("LeavingFrame", 1.8f), ("AnimationComplete", 2f))));
		menu.levelupCurrent = Label(menu.levelupPanel, "Current");
		menu.levelupNext = Label(menu.levelupPanel, "Next");
		menu.prizeDoublePanel = Inactive(Panel(canvas, "PrizeDoublePanel", "PrizeDoublePanelTimerBar", Clip(5f, ("EnteringFrame", 0.2f), ("LeavingFrame", 4.8f), ("AnimationComplete", 5f))));
		Button(menu.prizeDoublePanel, "DoubleButton", 0, 0);
		GameObject combo = Inactive(Panel(canvas, "ComboMeter", "ComboBarShow", Clip(0.5f, ("EnteringFrame", 0.1f))));
		// Showing and hiding are split into two states. ComboBarShow fires only EnteringFrame, and
		// this hide state fires LeavingFrame and then AnimationComplete at its end.
		// Shooter.spawnModifier plays ComboBarShow.
		combo.GetComponent<Animator>().AddState("ComboBarHide", Clip(0.5f, ("LeavingFrame", 0.1f), ("AnimationComplete", 0.5f)));
		shooter.comboMeter = combo;
		// Shooter and GoalArea share one combo meter object, so either can see whether it is
		// active.
		goalArea.comboMeter = combo;

		GameObject scoreGUI = Child(canvas, "ShotGUI");
		shotGUI = scoreGUI.AddComponent<ShotGUI>();
		shotGUI.shooter = shooter;
		shotGUI.goalArea = goalArea;
		// ShotGUI writes into the TextMeshPro on shooter.scoreLabel, so Screen reads the score
		// from the same object whose active state it checks.
		shotGUI.textScore = shooter.scoreLabel.AddComponent<TextMeshPro>();
		shotGUI.textScore.text = "0";

		GameObject ring = UI(canvas, "TutorialRing");
		tutorialRing = ring.AddComponent<TutorialRingScript>();
		tutorialRing.pieces = 12;
		tutorialRing.startPiece = UI(ring, "Piece");
		tutorialRing.startPiece.AddComponent<Image>();
		tutorialRing.startPiece.transform.localPosition = new Vector3(0, 120, 0);
		tutorialRing.finger = UI(ring, "Finger").AddComponent<Image>();
		shooter.tutorialRing = tutorialRing;

		// SettingsMenu and HeadMenu reuse mainMenu.clickSound set above. PrizeOverlay reads and
		// back-links headMenu, so HeadMenu must run before it. The three menu fields can only be
		// copied after these calls fill them.
		GameModeMenu(canvas);
		SettingsMenu(canvas);
		HeadMenu(canvas);
		PrizeOverlay(canvas);
		menu.gameModeMenu = gameModeMenu;
		menu.settingsMenu = settingsMenu;
		menu.headMenu = headMenu;
	}

	void GameModeMenu(GameObject canvas)
	{
		GameObject go = Overlay(canvas, "GameModeMenu");
		gameModeMenu = go.AddComponent<GameModeMenuScript>();
		gameModeMenu.menuScript = mainMenu;
		gameModeMenu.topCaption = UI(go, "TopCaption");
		gameModeMenu.backButton = Button(go, "BackButton", -400, 800);
		// Range(1, 3) gives i = 1, 2, 3, so the buttons sit at y = 200, 0 and -200.
		gameModeMenu.gameModeButtons = Enumerable.Range(1, 3).Select(i => Button(go, "GameMode" + i, 0, 400 - 200 * i)).ToArray();
		// These arrays line up by index: button i, its Record child and that child's RecordLabel.
		gameModeMenu.scoreObjects = gameModeMenu.gameModeButtons.Select(b => UI(b, "Record")).ToArray();
		gameModeMenu.scoreLabels = gameModeMenu.scoreObjects.Select(o => Label(o, "RecordLabel")).ToArray();
	}

	void SettingsMenu(GameObject canvas)
	{
		GameObject go = Overlay(canvas, "SettingsMenu");
		settingsMenu = go.AddComponent<SettingsMenuScript>();
		settingsMenu.topCaption = UI(go, "TopCaption");
		settingsMenu.backButton = Button(go, "BackButton", -400, 800);
		settingsMenu.restoreButton = Button(go, "RestoreButton", 0, 200);
		settingsMenu.videoButton = Button(go, "VideoOffersButton", 0, 0);
		settingsMenu.videoButtonText = Label(settingsMenu.videoButton, "Text");
		// MoreGamesButton is kept only in this array; no other field refers to it.
		settingsMenu.buttons = new[] { settingsMenu.restoreButton, Button(go, "MoreGamesButton", 0, 100), settingsMenu.videoButton };
		settingsMenu.clickAudioSource = sfx;
		settingsMenu.clickSound = mainMenu.clickSound;
	}

	void HeadMenu(GameObject canvas)
	{
		GameObject go = Overlay(canvas, "HeadMenu");
		// A chained assignment that fills both the headMenu field and the local used below.
		HeadMenuScript menu = headMenu = go.AddComponent<HeadMenuScript>();
		menu.headCollectionAsset = heads;
		menu.headCount = HeadCount;
		menu.clickAudioSource = sfx;
		menu.clickSound = mainMenu.clickSound;
		menu.topCaption = UI(go, "TopCaption");
		menu.topCaptionLabel = Label(menu.topCaption, "Text");
		menu.backButton = Button(go, "BackButton", -400, 800);
		menu.cartButton = Button(go, "CartButton", 400, 800);
		menu.scrollView = (RectTransform)UI(go, "ScrollView").transform;
		menu.scrollView.sizeDelta = new Vector2(600, 1200);
		// The scroll view and its content are both 600 by 1200, so the content starts exactly
		// filling the view.
		menu.scrollContent = (RectTransform)UI(menu.scrollView.gameObject, "Content").transform;
		menu.scrollContent.sizeDelta = new Vector2(600, 1200);
		menu.headTemplate = HeadCell(menu.scrollContent.gameObject, "HeadTemplate");
		menu.getMoreHeadsButton = HeadCell(menu.scrollContent.gameObject, "GetMoreHeads");
		menu.divider = UI(menu.scrollContent.gameObject, "Divider");
		menu.spendSkullsPlaceholder = UI(menu.scrollContent.gameObject, "SpendSkullsPlaceholder");
		// Built with the animated flag so the GetComponent<Animator> on the next line finds one
		// instead of returning null.
		menu.spendSkullsButton = Button(menu.scrollContent.gameObject, "SpendSkullsButton", 0, 0, true);
		menu.skullAttractAnimator = menu.spendSkullsButton.GetComponent<Animator>();
		menu.selection = UI(menu.scrollContent.gameObject, "Selection");
		menu.selectionLabel = UI(menu.scrollContent.gameObject, "SelectionLabel");
		menu.selectionLabelText = Label(menu.selectionLabel, "Text");
		GameObject info = UI(go, "BottomInfoPanel");
		menu.bottomInfoPanel = (RectTransform)info.transform;
		menu.bottomInfoPanel.sizeDelta = new Vector2(600, 300);
		menu.headNameCaption = Label(info, "HeadName");
		menu.headDescriptionCaption = Label(info, "HeadDescription");
		menu.headPriceCaption = Label(info, "HeadPrice");
		menu.buyButton = Button(info, "BuyButton", 200, 0);
		menu.iapProgress = Inactive(UI(info, "IAPProgress"));
	}

	/// <summary>
	/// A list cell is an animated button at (-220, -80). Its own Image and Animator go to
	/// HeadListItemScript, so the animated flag must stay true or item.animator would be null.
	/// </summary>
	GameObject HeadCell(GameObject parent, string name)
	{
		GameObject cell = Button(parent, name, -220, -80, true);
		HeadListItemScript item = cell.AddComponent<HeadListItemScript>();
		item.headImage = cell.GetComponent<Image>();
		item.animator = cell.GetComponent<Animator>();
		return cell;
	}

	void PrizeOverlay(GameObject canvas)
	{
		GameObject go = Overlay(canvas, "PrizeOverlay");
		PrizeOverlayScript prize = prizeOverlay = go.AddComponent<PrizeOverlayScript>();
		prize.headMenu = headMenu;
		prize.mainMenu = mainMenu;
		// Starts empty; nothing here fills it.
		prize.availableHeads = new List<int>();
		prize.backButton = Button(go, "BackButton", -400, 800);
		// Animated, so prizeButtonAnimator below gets a real Animator.
		prize.spinButton = Button(go, "SpinButton", 0, -500, true);
		prize.prizeButtonAnimator = prize.spinButton.GetComponent<Animator>();
		prize.starCount = UI(go, "StarCount");
		prize.starCountCaption = Label(prize.starCount, "Text");
		prize.prizeMachineBack = UI(go, "MachineBack");
		prize.prizePreview1 = Button(go, "Preview1", 400, 0).GetComponent<Image>();
		prize.prizePreview2 = Button(go, "Preview2", -400, 0).GetComponent<Image>();
		prize.prizeDisplay = UI(go, "PrizeDisplay");
		prize.prizeHeadName = Label(prize.prizeDisplay, "HeadName");
		prize.prizeDisplayImage = Button(prize.prizeDisplay, "PrizeImage", 0, 100, true);
		((RectTransform)prize.prizeDisplayImage.transform).sizeDelta = new Vector2(300, 300);
		prize.prizeAudioSource = Source(go);
		prize.prizeMachineSound = Sound("prizeMachine");
		prize.prizeMachineLoop = Sound("prizeMachineLoop");
		// A back-link, so HeadMenu must have run first; otherwise headMenu is null here.
		headMenu.prizeOverlay = prize;
	}

	/// <summary>
	/// The pooled head. It has Rigidbody and ShotBall, which Shooter uses on throws, and a
	/// SphereCollider, which Goal hands to GoalArea. Its child mesh gets a new Mesh and Material,
	/// and it carries four impact sounds.
	/// </summary>
	GameObject HeadPrefab()
	{
		GameObject head = Inactive(new GameObject("Head"));
		HeadPrefab prefab = head.AddComponent<HeadPrefab>();
		head.AddComponent<ShotBall>();
		head.AddComponent<Rigidbody>();
		head.AddComponent<SphereCollider>();
		prefab.particles = Child(head, "Particles").AddComponent<ParticleSystem>();
		prefab.endParticles = Child(head, "EndParticles").AddComponent<ParticleSystem>();
		GameObject mesh = Child(head, "HeadMesh");
		mesh.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		mesh.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		prefab.headMesh = mesh.transform;
		prefab.headAudioSource = Source(head);
		prefab.dropToFloorSound = Sound("dropToFloor");
		prefab.backBoardSplatSound = Sound("splat");
		prefab.generalImpactSound = Sound("impact");
		prefab.hoopSound = Sound("hoop");
		return head;
	}

	GameObject SkullPrefab()
	{
		GameObject skull = Inactive(new GameObject("Skull"));
		// The skull reward sits 2.5 up and 1 forward, scaled to a quarter, and stays inactive.
		skull.transform.localPosition = new Vector3(0, 2.5f, 1f);
		skull.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
		skull.AddComponent<AnimTweenOutScript>().skullMinorCredit = Sound("skullMinorCredit");
		return skull;
	}

	/// <summary>
	/// Makes HeadCount entries. Entry 0 gets no product id, and each other entry i gets one ending
	/// in i. male is true for even i and human for every third i, so i = 0 and 6 are both, i = 3 is
	/// human only and i = 4 is male only.
	/// </summary>
	static HeadCollection Heads()
	{
		HeadCollection collection = ScriptableObject.CreateInstance<HeadCollection>();
		collection.headList = Enumerable.Range(0, HeadCount).Select(i => new HeadClass
		{
			name = "Zombie " + i,
			description = "Head number " + i + ".",
			iap = i == 0 ? null : "com.alsatix.zombiethrow.head" + i,
			previewImage = new Sprite(),
			headMesh = MeshAsset(),
			headTexture = new Material(),
			male = i % 2 == 0,
			human = i % 3 == 0
		}).ToList();
		return collection;
	}

	/// <summary>
	/// Each head gets its own inactive, unparented holder for its MeshFilter.
	/// </summary>
	static MeshFilter MeshAsset()
	{
		MeshFilter filter = Inactive(new GameObject("HeadMeshAsset")).AddComponent<MeshFilter>();
		filter.sharedMesh = new Mesh();
		return filter;
	}

	// ------- Building blocks -------

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// false keeps the new object's local values, so it starts at its parent's origin with no
		// rotation and unit scale.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static GameObject UI(GameObject parent, string name)
	{
		// Passing RectTransform to the constructor gives a UI object. Every UI object starts at
		// 100 by 100 until a caller resizes it.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
		return go;
	}

	/// <summary>
	/// Returns the same object so a call can wrap a builder and still be assigned.
	/// </summary>
	static GameObject Inactive(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	static GameObject Button(GameObject parent, string name, float x, float y, bool animated = false)
	{
		GameObject go = UI(parent, name);
		((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		if (animated)
			go.AddComponent<Animator>();
		return go;
	}

	/// <summary>A full-screen menu: a backdrop image that fades in.</summary>
	static GameObject Overlay(GameObject parent, string name)
	{
		GameObject go = UI(parent, name);
		go.AddComponent<Image>();
		return go;
	}

	/// <summary>
	/// Starts with empty text, so Screen shows "" for a label until a script writes to it.
	/// </summary>
	TMP_Text Label(GameObject parent, string name)
	{
		TMP_Text text = UI(parent, name).AddComponent<TextMeshPro>();
		text.font = font;
		text.text = string.Empty;
		return text;
	}

	/// <summary>A panel whose clip fires DisableAfterAnimation's events.</summary>
	GameObject Panel(GameObject parent, string name, string state, AnimationClip clip)
	{
		GameObject go = UI(parent, name);
		go.AddComponent<Animator>().AddState(state, clip);
		DisableAfterAnimation panel = go.AddComponent<DisableAfterAnimation>();
		panel.audioSource = sfx;
		panel.appearSound = Sound(name + "Appear");
		panel.disappearSound = Sound(name + "Disappear");
		return go;
	}

	/// <summary>
	/// Each (name, time) pair becomes one AnimationEvent calling the method of that name. For
	/// example, Clip(1f, ("StageTrigger", 0.9f)) is a 1 s clip with one event at 0.9 s. With no
	/// pairs, the clip has only its length.
	/// </summary>
	static AnimationClip Clip(float length, params (string name, float time)[] events)
	{
		AnimationClip clip = new AnimationClip { length = length };
		foreach ((string name, float time) in events)
			clip.AddEvent(new AnimationEvent { functionName = name, time = time });
		return clip;
	}

	static AudioSource Source(GameObject go)
	{
		return go.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Each call makes a new asset with one clip of the same name. Volume is picked from 0.9 to 1
	/// and pitch from 0.95 to 1.05, and two calls with the same name give separate objects.
	/// </summary>
	static SimpleAudioEvent Sound(string name)
	{
		SimpleAudioEvent sound = ScriptableObject.CreateInstance<SimpleAudioEvent>();
		sound.name = name;
		sound.clips = new[] { new AudioClip { name = name } };
		sound.volume = new RangedFloat { minValue = 0.9f, maxValue = 1f };
		sound.pitch = new RangedFloat { minValue = 0.95f, maxValue = 1.05f };
		return sound;
	}

	// ------- The player's touches and the physics engine -------

	/// <summary>The head that the player holds, if any.</summary>
	public HeadPrefab HeadInHand()
	{
		// The first HeadPrefab whose thrown flag is unset, or null if every head has been thrown
		// or none exists. Shooter.Throw sets the flag.
		return UnityEngine.Object.FindObjectsOfType<HeadPrefab>().FirstOrDefault(h => !h.thrown);
	}

	/// <summary>An upward swipe over two frames; gives back the head that was in hand.</summary>
	public HeadPrefab Swipe()
	{
		// Taken before the press, because Throw sets thrown and clears the held head, after which
		// HeadInHand would no longer find this one.
		HeadPrefab head = HeadInHand();
		// The press and release fall in separate frames, so Shooter's Update can see the button go
		// down in one frame and come up in the next. Swipe = (20, 600), so its length is about
		// 600.3. With throwPower 0.01, Throw gives a velocity of about (0.2, 6.0, 6.0).
		HostLoop.Press(new Vector3(540, 300, 0));
		HostLoop.Frame();
		HostLoop.Release(new Vector3(560, 900, 0));
		HostLoop.Frame();
		return head;
	}

	/// <summary>Swipes the head in hand, reports it in the goal trigger and then on the floor.</summary>
	public HeadPrefab Score()
	{
		HeadPrefab head = Swipe();
		// The head first gets 0.2 s of flight. The goal comes before the floor hit, so the shot
		// has already scored when the head lands, and the last 0.2 s lets the landing play out.
		HostLoop.Step(0.2f);
		Goal(head);
		HostLoop.Step(1f);
		Hit(head, floor);
		HostLoop.Step(0.2f);
		return head;
	}

	/// <summary>Swipes the head in hand and reports it on the floor alone.</summary>
	public HeadPrefab Miss()
	{
		HeadPrefab head = Swipe();
		// No goal message here, so the floor hit is the only result the shot gets.
		HostLoop.Step(0.2f);
		Hit(head, floor);
		HostLoop.Step(1f);
		return head;
	}

	/// <summary>The head enters the goal trigger.</summary>
	public void Goal(HeadPrefab head)
	{
		// SendMessage calls OnTriggerEnter on every component of the goal trigger. The argument is
		// the head's SphereCollider, found as Collider.
		goalArea.SendMessage("OnTriggerEnter", head.GetComponent<Collider>());
	}

	public void Hit(HeadPrefab head, GameObject other, float impulse = 0f)
	{
		// The impulse lies along z only and defaults to 0.
		head.SendMessage("OnCollisionEnter", new Collision(other, new Vector3(0, 0, impulse)));
	}

	/// <summary>What the screen shows.</summary>
	public string Screen()
	{
		MainMenuScript m = mainMenu;
		return string.Join(" | ",
			"score " + (shooter.scoreLabel.activeInHierarchy ? shotGUI.textScore.text : "-"),
			m.lastScoreCaption.gameObject.activeInHierarchy ? m.lastScoreCaption.text : "LAST: -",
			m.bestScoreLabel.gameObject.activeInHierarchy ? m.bestScoreLabel.text.Replace("<sprite=0>", "").Trim() : "-",
			"skulls " + m.skullCounterText.text,
			"prize " + (m.prizeCountdownLabel.gameObject.activeInHierarchy ? m.prizeCountdownLabel.text : m.prizeButton.activeInHierarchy ? "ready" : "-"));
	}
}
