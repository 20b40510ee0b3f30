/*
 * Loops a tutorial hint in which a ring of image pieces, built from startPiece, fades in while a
 * finger image appears, the ring shrinks, and the finger slides up and fades out. Coroutines chain
 * through the animating field: after 2 s, DelayThenAnimation deactivates the object if playing is
 * set, runs Animation if cancelled or firstPress is set, and otherwise waits again. Animation
 * restarts itself when it ends. StartingGame stops the current link, fades everything out over 0.2
 * s, and begins a new delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialRingScript : MonoBehaviour
{

    public int pieces;
    public GameObject[] pieceArray;
    public GameObject startPiece;
    public Image finger;
    private bool createdArray;
    public bool cancelled = false;
    /// <summary>
    /// playing makes the next delay deactivate this object, and cancelled or firstPress lets the
    /// animation run; cancelled is cleared each time it starts.
    /// </summary>
    public bool firstPress = true, playing = false;

    void Start()
    {
        fingerStart = finger.transform.localPosition;
        animating = DelayThenAnimation();
        StartCoroutine(animating);
    }

    /// <summary>
    /// Each link of the chain is stored here before it is started, so StopCoroutine always targets
    /// the live one.
    /// </summary>
    IEnumerator animating;
    public void StartingGame()
    {
        if (animating != null)
        {
            StopCoroutine(animating);
            animating = null;
        }
        StartCoroutine(FadeAway());
    }

    IEnumerator FadeAway()
    {
        if (createdArray)
        {
            for (int i = 0; i < pieces; i++)
            {
                pieceArray[i].GetComponent<Image>().CrossFadeAlpha(0f, 0.2f, true);

            }
        }
        finger.CrossFadeAlpha(0f, 0.2f, true);
        yield return new WaitForSeconds(0.2f);
        if (createdArray)
        {
            for (int i = 0; i < pieces; i++)
            {
                pieceArray[i].SetActive(false);
            }
        }
        finger.gameObject.SetActive(false);
        animating = DelayThenAnimation();
        StartCoroutine(animating);
    }

    IEnumerator DelayThenAnimation()
    {
        yield return new WaitForSeconds(2f);
        if (playing)
        {
            gameObject.SetActive(false);
        }
        else if (cancelled || firstPress)
        {
            animating = Animation();
            StartCoroutine(animating);
            cancelled = false;
        }
        else
        {
            animating = DelayThenAnimation();
            StartCoroutine(animating);
        }

    }

    /// <summary>
    /// Captured in Start and restored every cycle, because Animation moves the finger upward.
    /// </summary>
    private Vector3 fingerStart;

    IEnumerator Animation()
    {
        if (!createdArray)
        {
            // pieces must be at least 1. Copy i is rotated around this object by i*360/pieces
            // degrees using integer division; for example, pieces 7 gives 51, 102, 154 and so on.
            pieceArray = new GameObject[pieces];
            pieceArray[0] = startPiece;
            for (int i = 1; i < pieces; ++i)
            {

                pieceArray[i] = Instantiate(pieceArray[0], pieceArray[0].transform.position, Quaternion.identity);
                pieceArray[i].transform.SetParent(gameObject.transform);
                pieceArray[i].transform.localScale = pieceArray[0].transform.localScale;
                pieceArray[i].transform.RotateAround(gameObject.transform.position, new Vector3(0f, 0f, 1f), i * 360 / pieces);
            }
            createdArray = true;

        }
        for (int i = 0; i < pieces; ++i)
        {
            pieceArray[i].GetComponent<Image>().canvasRenderer.SetAlpha(0f);
            pieceArray[i].SetActive(false);
        }
        finger.canvasRenderer.SetAlpha(0f);

        finger.gameObject.SetActive(true);
        finger.transform.SetAsLastSibling();
        finger.transform.localPosition = fingerStart;
        finger.transform.localScale = new Vector3(1f, 1f, 1f);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        Vector3 scale = gameObject.transform.localScale;
        for (int i = 0; i < pieces; i++)
        {
            pieceArray[i].SetActive(true);
            StartCoroutine(FadeIn(pieceArray[i].GetComponent<Image>()));
            yield return new WaitForSeconds(0.025f);
        }
        // alpha grows 4 per second for about 0.25 s, shrinking the ring toward 0.7 while the
        // finger stays 1.5 times that size; the exact end values are set afterwards.
        float alpha = 0.0f;
        while (alpha < 1f)
        {
            scale.Set(1f - alpha * 0.3f, 1f - alpha * 0.3f, 1f - alpha * 0.3f);
            alpha += Time.deltaTime * 4f;
            finger.canvasRenderer.SetAlpha(alpha);
            gameObject.transform.localScale = scale;
            finger.transform.localScale = scale * 1.5f;
            yield return null;
        }

        scale.Set(0.7f, 0.7f, 0.7f);
        gameObject.transform.localScale = scale;
        finger.transform.localScale = scale * 1.5f;
        finger.canvasRenderer.SetAlpha(1f);

        for (int i = 0; i < pieces; i++)
        {
            pieceArray[i].GetComponent<Image>().CrossFadeAlpha(0f, 0.25f, true);

        }
        // Over about 1/3 s the pieces fade out and the finger rises 400 units per second.
        alpha = 0.0f;
        while (alpha < 1f)
        {
            alpha += Time.deltaTime * 3.0f;
            finger.transform.Translate(0f, Time.deltaTime * 400f, 0f);
            yield return null;
        }
        // The finger keeps rising, fades, and grows 4 per second from its current scale, then the
        // cycle repeats.
        finger.CrossFadeAlpha(0f, 0.333f, true);
        alpha = 0.0f;
        scale = finger.transform.localScale;
        while (alpha < 1f)
        {
            alpha += Time.deltaTime * 3.0f;
            scale.x += Time.deltaTime * 4f;
            scale.y += Time.deltaTime * 4f;

            finger.transform.Translate(0f, Time.deltaTime * 400f, 0f);
            finger.gameObject.transform.localScale = scale;
            yield return null;
        }

        animating = Animation();
        StartCoroutine(animating);
    }

    IEnumerator FadeIn(Image renderer)
    {
        // Adding 3 per second gives full opacity in about 1/3 s; alpha is pinned to 1 afterwards
        // because the loop exits before writing it.
        float alpha = Time.deltaTime * 3.0f;
        while (alpha < 1f)
        {
            renderer.canvasRenderer.SetAlpha(alpha);
            yield return null;
            alpha += Time.deltaTime * 3.0f;
        }
        alpha = 1f;
        renderer.canvasRenderer.SetAlpha(alpha);
    }
}
