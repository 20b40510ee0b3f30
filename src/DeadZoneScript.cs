/*
 * Records whether the latest head to enter this trigger scored or missed. The logged flag stops a
 * head from being counted twice, and after each log exactly one of the two flags is true.
 */
using UnityEngine;

public class DeadZoneScript : MonoBehaviour {

	public bool lastBallScored;
	public bool lastBallMissed;

	void OnTriggerEnter(Collider other) {
		HeadPrefab hp = other.GetComponent<HeadPrefab>();
		if(hp != null)
		{
			Log(hp);
		}
	}

	public void Log(HeadPrefab ball)
	{
		if (!ball.logged) {
			// Both flags are cleared first so a result from an earlier head cannot linger.
			lastBallScored = false;
			lastBallMissed = false;
			if(ball.scored)
			{
				lastBallScored = true;
			}
			else
			{
				lastBallMissed = true;
			}
			ball.logged = true;
		}
	}
}
