/*
 * Flies a pooled skull from where it sits to a UI target, pulses the target, and returns the skull
 * to the skull pool. Initialize works out, once for all instances, a world point 8 units along the
 * camera ray through the target's screen position, saves the target's scale, and builds a spline
 * from the calling skull's position. Animate follows that spline; AnimateInBurst rises and flies
 * straight, staggered by an index. Initialize has to run before either animation, since the target
 * point, the scale and the path are static and set only there.
 */
using UnityEngine;
using System.Collections;

public class AnimTweenOutScript : MonoBehaviour {

	public RectTransform target;
	/// <summary>
	/// Once set, later skulls reuse the path built from the first skull's position, even if they
	/// start elsewhere.
	/// </summary>
	public static bool figuredIt = false;
	public static Vector3 targetPosition;
	private static Vector3 targetScale;

	public AudioSource skullAudioSource;
	public AudioEvent skullMinorCredit;
	private static GoSpline path;

	public void Initialize() {
		if (!figuredIt) {
			// A null camera is the form used for a screen-space overlay canvas.
			Vector3 t = RectTransformUtility.WorldToScreenPoint(null, target.position);
			var ray = RectTransformUtility.ScreenPointToRay(Camera.main, t);
			targetPosition = ray.origin + ray.direction * 8;
			figuredIt = true;
			targetScale = target.localScale;
			path = new GoSpline (new Vector3[] {
				transform.position + new Vector3(0, 0.5f, -0.25f),
				transform.position + new Vector3(0, 1.5f, -0.25f),
				targetPosition
			});
		}
	}

	public void Animate() {
		StartCoroutine (AnimateSkull ());
	}

	public void AnimateInBurst(int i) {
		StartCoroutine (AnimateSkullInBurst (i));
	}

	IEnumerator AnimateSkullInBurst(int i) {
		transform.localScale = new Vector3 (0.0005f, 0.0005f, 0.0005f);
		transform.position += new Vector3(0,-0.5f,0);
		// Skull i waits i times 0.05 seconds, so i=4 starts 0.2 seconds after i=0.
		yield return new WaitForSeconds(i*0.05f);
		Go.to (transform, 0.3f, new GoTweenConfig ()
			.scale (0.03f));
		Go.to (transform, 0.55f, new GoTweenConfig ()
			.localPosition (new Vector3(0, 0.5f, 0), true)
			.setEaseType(GoEaseType.ExpoOut));
		yield return new WaitForSeconds(0.6f);

		Go.to (transform, 0.7f, new GoTweenConfig ()
			.position (targetPosition)
			.scale (0.1f)
			.setEaseType(GoEaseType.ExpoIn));
		yield return new WaitForSeconds(0.5f);
		Go.to (transform, 0.2f, new GoTweenConfig ()
			.scale (0.01f));
		// Only every third skull (i = 0, 3, 6, ...) plays the credit sound.
		if (i % 3 == 0) {
			skullMinorCredit.Play (skullAudioSource);
		}
		yield return new WaitForSeconds(0.1f);
		// Only the first skull of a burst pulses the target, so the target does not pulse once per
		// skull.
		if (i == 0) {
			Go.to (target, 0.15f, new GoTweenConfig ()
				.scale (0.3f, true));
			yield return new WaitForSeconds (0.6f);
			Go.to (target, 0.125f, new GoTweenConfig ()
				.scale (targetScale));
			yield return new WaitForSeconds (0.15f);
			target.localScale = targetScale;
		}

		// The scale is reset before pooling because both animations overwrite it.
		transform.localScale = new Vector3 (0.25f, 0.25f, 0.25f);
		ObjectPoolManager.ReturnToPool (gameObject, ObjectPoolManager.SKULL_POOL);
	}

	IEnumerator AnimateSkull() {
		transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
		yield return new WaitForSeconds(0.2f);
		Go.to (transform, 0.2f, new GoTweenConfig ()
			.scale (0.25f));

		Go.to (transform, 0.75f, new GoTweenConfig ()
			.localPosition (new Vector3(0, 0.5f, -0.25f), true)
			.setEaseType(GoEaseType.BackOut));
		yield return new WaitForSeconds(0.75f);

		Go.to (transform, 0.75f, new GoTweenConfig ()
			.positionPath (path)
			.scale (0.15f));
		yield return new WaitForSeconds(0.6f);
		Go.to (transform, 0.2f, new GoTweenConfig ()
			.scale (0.01f));

		yield return new WaitForSeconds(0.1f);
		// The true flag makes the pulse relative; the target is then tweened back to the saved
		// scale and set exactly, so it settles at that scale.
		Go.to (target, 0.125f, new GoTweenConfig ()
			.scale (0.3f, true));
		yield return new WaitForSeconds (0.15f);
		Go.to (target, 0.125f, new GoTweenConfig ()
			.scale (targetScale));
		yield return new WaitForSeconds (0.15f);
		target.localScale = targetScale;
		transform.localScale = new Vector3 (0.25f, 0.25f, 0.25f);
		ObjectPoolManager.ReturnToPool (gameObject, ObjectPoolManager.SKULL_POOL);
	}
}
