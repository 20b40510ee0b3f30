/*
 * Runs the prize machine overlay. ShowMenu pauses the game and resets the two preview images. It
 * enables the spin only with at least 100 skulls and at least one head in availableHeads.
 * SpinButtonClick starts PrizeSequence, which scrolls both previews leftward in a loop with random
 * head sprites. After two seconds it lands on one random head, shows it enlarged, charges 100
 * skulls and unlocks that head through headMenu. Because Time.timeScale is 0 while the overlay is
 * open, every timer, wait and tween here runs on unscaled time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class PrizeOverlayScript : MonoBehaviour 
{
    /// <summary>
    /// BackToGame uses this flag to choose between resuming the paused game and refreshing the head
    /// menu.
    /// </summary>
    private bool openedFromHeadMenu = false;
    public HeadMenuScript headMenu;
    public MainMenuScript mainMenu;
    public GameObject backButton, spinButton, starCount;
    public GameObject prizeDisplay, prizeDisplayImage, prizeMachineBack;
    public Image prizePreview1, prizePreview2;
    public TMP_Text starCountCaption, prizeHeadName;
    public AudioSource prizeAudioSource;
    public AudioEvent prizeMachineSound, prizeMachineLoop;
    private Vector2 prizeCycleEnd, prizeCycleStart, prizeImageTargetPosition, prizeImageTargetSize;
    public Animator prizeButtonAnimator;
    public List<int> availableHeads;
    /// <summary>
    /// Makes wakeUp capture the layout once, whether Awake or ShowMenu runs first.
    /// </summary>
    private bool woken = false;

    void Awake()
    {
        if(!woken)
            wakeUp();
    }

    void wakeUp()
    {
        // The previews' positions as laid out in the scene define the scroll loop: images slide
        // from prizeCycleStart toward prizeCycleEnd and then wrap back to the start.
        prizeCycleEnd = (prizePreview2.transform as RectTransform).anchoredPosition;
        prizeCycleStart = (prizePreview1.transform as RectTransform).anchoredPosition;
        prizeImageTargetPosition = (prizeDisplayImage.transform as RectTransform).anchoredPosition;
        prizeImageTargetSize = (prizeDisplayImage.transform as RectTransform).sizeDelta;
        woken = true;
    }

    public void ShowMenu(bool fromHeadMenu)
    {
        if(!woken)
            wakeUp();
        openedFromHeadMenu = fromHeadMenu;
        Image bg = GetComponent<Image>();
     	// The background starts fully transparent, and the FadeIn call below brings it up.
     	bg.canvasRenderer.SetAlpha(0f);
        prizeDisplay.SetActive(false);
        prizeDisplayImage.SetActive(false);
        starCount.SetActive(true);
        starCountCaption.text = GameSaveDataScript.sharedInstance().SkullBalance.ToString();
        // With every head owned there is nothing to win: no spin and no preview.
        bool headsLeft = availableHeads.Count > 0;
        // A spin costs 100 skulls, so with a balance of 99 the spin button and its animation stay
        // off.
        if(GameSaveDataScript.sharedInstance().SkullBalance >= 100 && headsLeft)
        {
            spinButton.SetActive(true);
            prizeButtonAnimator.enabled = true;
        }
        else
        {
            spinButton.SetActive(false);
            prizeButtonAnimator.enabled = false;
        }
        backButton.SetActive(true);
        prizePreview1.gameObject.SetActive(headsLeft);
        prizePreview2.gameObject.SetActive(headsLeft);
        (prizePreview2.transform as RectTransform).anchoredPosition = prizeCycleEnd;
        (prizePreview1.transform as RectTransform).anchoredPosition = prizeCycleStart;
        if(headsLeft)
        {
            // Each preview gets an independent random pick, so both may show the same head.
            prizePreview2.sprite = headMenu.headCollectionAsset.headList[availableHeads[Random.Range(0,availableHeads.Count)]].previewImage;
            prizePreview1.sprite = headMenu.headCollectionAsset.headList[availableHeads[Random.Range(0,availableHeads.Count)]].previewImage;
        }
        gameObject.SetActive(true);
        // Stopping time here is why the fade, moves and prize sequence must all use unscaled time.
        Time.timeScale = 0f;
        StartCoroutine(GameModeMenuScript.FadeIn(bg, 3f, 0.8f));
        GameModeMenuScript.MoveRectTransform(backButton, 150f, 0f, 0.3f);
        GameModeMenuScript.MoveRectTransform(spinButton, -400f, 0f, 0.35f);
        GameModeMenuScript.MoveRectTransform(starCount, 200f, 0f, 0.4f);
        GameModeMenuScript.MoveRectTransform(prizeMachineBack, 0f, -300f, 0.75f).easeType = GoEaseType.BounceOut;
    }

    void Update()
    {
        // Escape closes the overlay only while time is stopped.
        if(Input.GetKeyUp(KeyCode.Escape) && Time.timeScale == 0)
            BackToGame();
    }

    public void BackToGame()
    {
        if(!openedFromHeadMenu)
        {
            MainMenuScript.wasPaused();
            Time.timeScale = 1f; 
        }
        else
        {
            headMenu.RefreshList();
        }
        gameObject.SetActive(false);
        mainMenu.PlayClick();
    }

    public void SpinButtonClick()
    {
        StartCoroutine(PrizeSequence());
        mainMenu.PlayClick();
    }

    IEnumerator PrizeSequence()
    {
        (prizePreview1.transform as RectTransform).anchoredPosition = prizeCycleStart;
        (prizePreview2.transform as RectTransform).anchoredPosition = new Vector2(prizeCycleStart.x * 2f, prizeCycleStart.y);
        prizeAudioSource.loop = true;
        prizeMachineLoop.Play(prizeAudioSource);
        spinButton.SetActive(false);
        backButton.SetActive(false);
        float timer = 0f;
        int prize = -1;
        // During the spin the caption shows the balance minus the cost. The stored balance is
        // reduced only after a prize is chosen.
        starCountCaption.text = (GameSaveDataScript.sharedInstance().SkullBalance - 100).ToString();
        Image prizeImage;
        while(true)
        {
            // Unscaled delta is needed because timeScale is 0; scaled delta would be zero and the
            // previews would not move.
            timer += Time.unscaledDeltaTime;
            (prizePreview1.transform as RectTransform).anchoredPosition -= new Vector2(2000f * Time.unscaledDeltaTime, 0f);
            (prizePreview2.transform as RectTransform).anchoredPosition -= new Vector2(2000f * Time.unscaledDeltaTime, 0f);
            // A preview that passes the cycle end jumps back to the start, and that wrap is the
            // only point where it gets a new sprite.
            if((prizePreview1.transform as RectTransform).anchoredPosition.x < prizeCycleEnd.x)
            {
                (prizePreview1.transform as RectTransform).anchoredPosition = prizeCycleStart;
                // The first wrap after two seconds ends the spin. This preview receives the real
                // prize and tweens to x 0, while the other preview slides out to the cycle end.
                if(timer > 2f)
                {
                    prize = availableHeads[Random.Range(0,availableHeads.Count)];
                    prizePreview1.sprite = headMenu.headCollectionAsset.headList[prize].previewImage;
                    Go.to(prizePreview2.transform, 0.2f,new GoTweenConfig().anchoredPosition(prizeCycleEnd).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    Go.to(prizePreview1.transform, 0.5f,new GoTweenConfig().anchoredPosition(new Vector2(0f,prizeCycleEnd.y)).setEaseType(GoEaseType.BackInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    prizeImage = prizePreview1;
                    break;
                }
                else
                    prizePreview1.sprite = headMenu.headCollectionAsset.headList[availableHeads[Random.Range(0,availableHeads.Count)]].previewImage;
            }
            // Mirrors the branch above for the second preview. Whichever preview wraps first after
            // two seconds carries the prize.
            if((prizePreview2.transform as RectTransform).anchoredPosition.x < prizeCycleEnd.x)
            {
                (prizePreview2.transform as RectTransform).anchoredPosition = prizeCycleStart;
                if(timer > 2f)
                {
                    prize = availableHeads[Random.Range(0,availableHeads.Count)];
                    prizePreview2.sprite = headMenu.headCollectionAsset.headList[prize].previewImage;
                    Go.to(prizePreview1.transform, 0.2f,new GoTweenConfig().anchoredPosition(prizeCycleEnd).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    Go.to(prizePreview2.transform, 0.5f,new GoTweenConfig().anchoredPosition(new Vector2(0f,prizeCycleEnd.y)).setEaseType(GoEaseType.BackInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
                    prizeImage = prizePreview2;
                    break;
                }
                else
                    prizePreview2.sprite = headMenu.headCollectionAsset.headList[availableHeads[Random.Range(0,availableHeads.Count)]].previewImage;
            }
            yield return null;
        }
        // This wait lets the 0.5 second landing tween finish before the prize display appears.
        yield return new WaitForSecondsRealtime(0.5f);
        starCount.SetActive(false);
        prizeDisplay.SetActive(true);
        // The display image copies the winning preview's sprite, position and size, then tweens to
        // the position and size captured in wakeUp, so it seems to grow out of the machine.
        prizeDisplayImage.GetComponent<Image>().sprite = prizeImage.sprite;
        prizeImage.gameObject.SetActive(false);
        prizeDisplay.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
        Go.to(prizeDisplay.transform, 0.6f,new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        prizeDisplayImage.transform.position = prizeImage.transform.position;
        (prizeDisplayImage.transform as RectTransform).sizeDelta = (prizeImage.transform as RectTransform).sizeDelta;
        prizeDisplayImage.SetActive(true);
        prizeDisplayImage.GetComponent<Animator>().Play("HeadItemAnimation");
        Go.to(prizeDisplayImage.transform, 0.6f,new GoTweenConfig().anchoredPosition(prizeImageTargetPosition).sizeDelta(prizeImageTargetSize).setEaseType(GoEaseType.BackIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        StartCoroutine(PrizeSoundEffect());
        // The 100 skull cost is deducted here. The head index picked in the loop is then unlocked,
        // the head list is refreshed and that head is selected in the head menu.
        GameSaveDataScript.sharedInstance().SkullBalance -= 100;
        mainMenu.UpdateSkullBalance();
        headMenu.UnlockHead(prize);
        headMenu.RefreshList();
        headMenu.ClickedHead(prize);
        prizeHeadName.SetText(headMenu.getHeadName(prize));
    }

    IEnumerator PrizeSoundEffect()
    {
        // The quarter-second delay lets the loop sound run a little longer before the one-shot win
        // sound replaces it on the same audio source.
        yield return new WaitForSecondsRealtime(0.25f);
        prizeAudioSource.loop = false;
        prizeMachineSound.Play(prizeAudioSource);
    }
}
