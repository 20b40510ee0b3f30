/*
 * Plays one child AudioEvent, each picked with odds in proportion to its Weight. A total weight of
 * zero or less plays nothing.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName="Audio Events/Composite")]
public class CompositeAudioEvent : AudioEvent {
    
    [Serializable]
    public struct CompositeEntry {
        public AudioEvent Event;
        public float Weight;
    }

    public CompositeEntry[] Entries;

    public override void Play(AudioSource source) {
        float sum = 0;
        for(int i = 0; i < Entries.Length; i++) {
            sum += Entries[i].Weight;
        }
        if (sum <= 0) {
            return;
        }

        // Example: with weights 1 and 3 the sum is 4; a roll of 2.5 is above 1, leaving 1.5, which
        // is within 3, so the second entry plays.
        var index = UnityEngine.Random.Range(0, sum);
        for(int i = 0; i < Entries.Length; i++) {
            if(index > Entries[i].Weight) {
                index -= Entries[i].Weight;
            } else {
                Entries[i].Event.Play(source);
                break;
            }
        }
    }
}
