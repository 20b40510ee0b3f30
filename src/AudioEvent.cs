/*
 * Base asset for sound effects; subclasses decide what to play on the given AudioSource.
 */
using UnityEngine;

public abstract class AudioEvent : ScriptableObject {
    public abstract void Play(AudioSource source);
}
