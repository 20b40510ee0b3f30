/*
 * Counts scoring entries into a trigger area. A head is handled once: it can level up mode 3, gets
 * logged outside mode 2, and may spawn a skull. A ShotBall adds one point, or the combo score
 * while the combo meter is active.
 */
using UnityEngine;

public class GoalArea : MonoBehaviour {
	
	public int score {
		get;
		set;
	}
	
	public ParticleSystem psStar;
	public GameObject comboMeter;
	public MainMenuScript mainMenu;
	public AudioSource audioSource;
	public AudioEvent scoreSound;
	
	// Use this for initialization
	void Start () {
		score = 0;
	}
	
	void OnTriggerEnter (Collider other) {
		ShotBall sb = other.GetComponent<ShotBall>();
		HeadPrefab head = other.GetComponent<HeadPrefab>();
		if (head != null) {
			if (head.scored) return; // already scored, so don't do it again
			head.scored = true;
			
			// In mode 3, a ball that brings the score up to currentLevel calls LevelUp; the check
			// runs before the score goes up.
			if (mainMenu.shooterScript.gameMode == 3 && score+1>=mainMenu.currentLevel && sb!=null) {
				mainMenu.LevelUp();
			}
			if (mainMenu.shooterScript.gameMode != 2) {
				mainMenu.shooterScript.deadZone.Log(head);
			}
			mainMenu.couldSpawnSkull();
		}
		if (sb != null) {
			if (comboMeter.activeInHierarchy) {
				score += mainMenu.shooterScript.comboScore;
			} else {
				score++;
			}
			
			psStar.Play();
			scoreSound.Play(audioSource);
		}
	}
}
