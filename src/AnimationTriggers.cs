/*
 * Holds the player's throw animation until the current head is logged as scored or missed, then
 * plays the stage move, allows a new head and spawns a modifier. A miss also ends the game.
 */
using UnityEngine;

public class AnimationTriggers : MonoBehaviour {
	public Animator stage;
	public GameObject playerDolly;
	public Shooter shooter;
	public MainMenuScript mainMenu;

	private Animator player;
	private bool waitForResult;
	private bool firstUpdate = true;

	void Awake() {
		player = GetComponent<Animator>();
		// The player is frozen at 90 percent of Throw until the first Update sets the speed to 1.
		player.Play ("Throw", 0, 0.9f);
		player.speed = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (firstUpdate) {
			firstUpdate = false;
			player.speed = 1;
		}

		if (waitForResult) {
			// Both flags come from DeadZoneScript.Log.
			if (shooter.deadZone.lastBallScored || shooter.deadZone.lastBallMissed) {
				stage.Play("StageMove");
				player.speed = 1;
				shooter.canSpawnHead = true;
				waitForResult = false;
				if (shooter.deadZone.lastBallMissed) {
					mainMenu.gameOver ();
				}
				shooter.spawnModifier ();
			}
		}
	}

	private void StageTrigger() {
		// In game mode 2, or when the last ball scored, the stage moves at once without waiting
		// for a result.
		if (!shooter.deadZone.lastBallScored && shooter.gameMode != 2) {
			waitForResult = true;
			player.Play ("Throw", 0, 0.9f);
			player.speed = 0;
		} else {
			stage.Play("StageMove");
			shooter.spawnModifier ();
			shooter.canSpawnHead = true;
		}

	}
}
