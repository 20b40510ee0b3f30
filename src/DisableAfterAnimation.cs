/*
 * Plays appear and disappear sounds and tracks in InFrame whether the object is in frame;
 * AnimationComplete deactivates the object.
 */
using UnityEngine;

public class DisableAfterAnimation : MonoBehaviour {

    public AudioSource audioSource;
    public AudioEvent appearSound;
    public AudioEvent disappearSound;

    public bool InFrame;

    private void AnimationComplete() {
        this.gameObject.SetActive(false);
		InFrame = false;
    }
    private void EnteringFrame() {
        appearSound.Play(audioSource);
        InFrame = true;
    }
    private void LeavingFrame() {
        disappearSound.Play(audioSource);
		InFrame = false;
    }
}
