/*
 * Moves the splash particles to an impact's x and y, keeps their own z, and plays them along with
 * child systems.
 */
using UnityEngine;

public class BackBoardScript : MonoBehaviour {

	public ParticleSystem splashEffect;

	public void impactAt(Transform t) {
		Vector3 v3 = splashEffect.transform.position;
		v3.x = t.position.x;
		v3.y = t.position.y;
		splashEffect.transform.position = v3;
		splashEffect.Play(true);
	}
}
