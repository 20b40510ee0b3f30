using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the camera. Shake jitters the camera around where it rests, on scaled time, then puts it
/// back.
/// </summary>
public class ShakeScript : MonoBehaviour {

	public float magnitude = 0.1f;

	private Vector3 restPosition;
	private IEnumerator shaking;

	public void Shake(float duration) {
		if (shaking != null) {
			StopCoroutine(shaking);
		} else {
			restPosition = transform.localPosition;
		}
		shaking = ShakeFor(duration);
		StartCoroutine(shaking);
	}

	IEnumerator ShakeFor(float duration) {
		float elapsed = 0;
		while (elapsed < duration) {
			transform.localPosition = restPosition + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0);
			elapsed += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = restPosition;
		shaking = null;
	}
}
