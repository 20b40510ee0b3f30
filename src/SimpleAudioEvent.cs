/*
 * Plays one random clip on the source, with volume and pitch each drawn at random between their
 * range's min and max.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName="Audio Events/Simple")]
public class SimpleAudioEvent : AudioEvent {
    public AudioClip[] clips;
    public RangedFloat volume;
	[MinMaxRange(0, 2)]
    public RangedFloat pitch;

    public override void Play(AudioSource source) {
		// An empty clip list plays nothing and leaves the source unchanged.
		if (clips.Length == 0) {
			return;
		}
		if (clips.Length == 1) {
			source.clip = clips[0];
		}
		else  {
        	// The integer Range excludes its max, so the index always stays inside the array.
        	source.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
		}
		source.volume = UnityEngine.Random.Range(volume.minValue, volume.maxValue);
        source.pitch = UnityEngine.Random.Range(pitch.minValue, pitch.maxValue);
        source.Play();
    }
}
