using UnityEngine;

/// <summary>
/// The player's thrower. It holds a head from the pool at the spawn point and throws it on an upward
/// swipe; AnimationTriggers tells it when the next head may come.
/// </summary>
public class Shooter : MonoBehaviour {

	public DeadZoneScript deadZone;
	public MainMenuScript mainMenu;
	public ShakeScript shakeScript;
	public AudioSource secondaryAudio;
	public AudioSource baseZombieAudio;
	public GameObject scoreLabel;
	public GameObject comboMeter;
	public TutorialRingScript tutorialRing;

	public Transform spawnPoint;
	public Animator playerAnimator;
	public GameObject boardObject;
	public GameObject groundObject;
	public GameObject hoopObject;

	// 1 endless, 2 rapid fire, 3 levels.
	public int gameMode = 1;
	public bool canSpawnHead = true;
	public int comboScore = 2;
	public bool firstBallOfGame = true;
	public int ballCounter;
	// Set when a press popped the menu; that press throws nothing and clears it when it ends.
	public bool launchUI;
	// Swipe pixels to velocity.
	public float throwPower = 0.01f;

	private HeadPrefab heldHead;
	private bool pressed;
	private Vector3 pressPosition;
	private int goalsInARow;
	private bool rapidFireEnded;

	void Update () {
		mainMenu.timeSinceSkull += Time.deltaTime;

		if (canSpawnHead && heldHead == null) {
			SpawnHead();
		}

		// Rapid fire never waits for a result in AnimationTriggers, so its first miss ends the game here.
		if (gameMode == 2 && deadZone.lastBallMissed && !rapidFireEnded) {
			rapidFireEnded = true;
			mainMenu.gameOver();
		}

		if (Input.GetMouseButtonDown(0) && Time.timeScale != 0 && !launchUI && (!mainMenu.isPanelVisible() || mainMenu.canSkipPanel())) {
			pressed = true;
			pressPosition = Input.mousePosition;
			if (tutorialRing.gameObject.activeInHierarchy) {
				tutorialRing.firstPress = false;
				tutorialRing.StartingGame();
			}
		}
		if (Input.GetMouseButtonUp(0)) {
			if (pressed) {
				pressed = false;
				Vector3 swipe = Input.mousePosition - pressPosition;
				if (swipe.y > 0 && heldHead != null) {
					Throw(swipe);
				} else {
					tutorialRing.cancelled = true;
				}
			}
			launchUI = false;
		}
	}

	void SpawnHead() {
		GameObject head = ObjectPoolManager.GetOrInstantiate(ObjectPoolManager.HEAD_POOL, spawnPoint.position, spawnPoint.rotation);
		heldHead = head.GetComponent<HeadPrefab>();
		head.GetComponent<Rigidbody>().isKinematic = true;
		head.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// HeadPrefab clears these when it goes back to the pool, so each throw sets them again.
		heldHead.boardObject = boardObject;
		heldHead.groundObject = groundObject;
		heldHead.hoopObject = hoopObject;
		heldHead.deadZone = deadZone;
		heldHead.goalAnimator = mainMenu.movingGoals;
		heldHead.shooterScript = this;
		canSpawnHead = false;
	}

	void Throw(Vector3 swipe) {
		if (firstBallOfGame) {
			mainMenu.hideButtons();
			rapidFireEnded = false;
		}
		// startingThrow reads firstBallOfGame, so it runs before that is cleared.
		mainMenu.startingThrow();
		deadZone.lastBallScored = false;
		deadZone.lastBallMissed = false;

		heldHead.thrown = true;
		heldHead.GetComponent<ShotBall>().ChangeActive();
		Rigidbody body = heldHead.GetComponent<Rigidbody>();
		body.isKinematic = false;
		// Up and toward the hoop from the swipe's length, sideways from its horizontal part.
		body.velocity = new Vector3(swipe.x, swipe.magnitude, swipe.magnitude) * throwPower;
		heldHead.StartParticles();

		ballCounter++;
		firstBallOfGame = false;
		playerAnimator.Play("Throw", 0, 0f);
		tutorialRing.playing = true;
		heldHead = null;
	}

	/// <summary>
	/// Called each time a shot is done with: after the third goal in a row the combo meter shows, and
	/// GoalArea scores comboScore while it does.
	/// </summary>
	public void spawnModifier() {
		if (deadZone.lastBallScored) {
			goalsInARow++;
		} else {
			goalsInARow = 0;
		}
		if (goalsInARow >= 3 && !comboMeter.activeSelf) {
			comboMeter.SetActive(true);
			comboMeter.GetComponent<Animator>().Play("ComboBarShow");
		}
	}

	public void ResetHeadLocation() {
		if (heldHead != null) {
			heldHead.transform.position = spawnPoint.position;
		}
		goalsInARow = 0;
	}
}
