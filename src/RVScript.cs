/*
 * Drives the object back and forth along x at 15 units per second, turning around at x 13 and x
 * -13. It plays its drive-by sound at the start of each pass and waits a random 4 to 14 whole
 * seconds before every pass. Movement and waits use scaled time, so both stop while the game is
 * paused.
 */
using UnityEngine;
using System.Collections;

public class RVScript : MonoBehaviour
{
    public AudioSource driveByAudioSource;
    public AudioEvent driveBySound;

    void Start() {
        StartCoroutine(WaitABit());
    }

    IEnumerator WaitABit()
    {
        yield return new WaitForSeconds(Random.Range(4,15));
        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        Vector3 pos = transform.position;
        driveBySound.Play(driveByAudioSource);
        while(pos.x < 13f)
        {
            pos.x += (15 * Time.deltaTime);
            transform.position = pos;
            yield return null;
        }
        yield return new WaitForSeconds(Random.Range(4,15));
        StartCoroutine(ComeBack());
    }

    IEnumerator ComeBack()
    {
        // Turns the object to face the return direction. Go depends on the 90 degree rotation
        // restored after this loop.
        transform.localRotation = Quaternion.Euler(new Vector3(0,270f,0));
        Vector3 pos = transform.position;
        driveBySound.Play(driveByAudioSource);
        while(pos.x > -13f)
        {
            pos.x -= (15 * Time.deltaTime);
            transform.position = pos;
            yield return null;
        }
        transform.localRotation = Quaternion.Euler(new Vector3(0,90f,0));
        yield return new WaitForSeconds(Random.Range(4,15));
        StartCoroutine(Go());
    }
}
