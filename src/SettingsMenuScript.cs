/*
 * Shows the settings overlay and handles its buttons: restoring purchases, opening other games and
 * toggling video offers. ShowMenu stops time and animates the controls in, and BackToGame starts
 * time again. The video-offers button appears only once ads have been removed, either already when
 * the menu opens or after AdRemovalPurchase.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsMenuScript : MonoBehaviour 
{
    public GameObject topCaption, backButton;
    public GameObject[] buttons;
    public GameObject restoreButton, videoButton;
    public TMP_Text videoButtonText;
    public AudioSource clickAudioSource;
    public AudioEvent clickSound;

    public void ShowMenu()
    {
        Image bg = GetComponent<Image>();
     	bg.canvasRenderer.SetAlpha(0f);
        gameObject.SetActive(true);
        Time.timeScale = 0f;
        StartCoroutine(GameModeMenuScript.FadeIn(bg, 3f, 0.8f));
        GameModeMenuScript.MoveRectTransform(topCaption, 0f, -150f, 0.3f);
        GameModeMenuScript.MoveRectTransform(backButton, 150f, 0f, 0.3f);
        // Each button's scale call gets a value 0.1 higher than the previous one: 0.333, 0.433,
        // 0.533 and so on.
        for(int i = 0; i < buttons.Length; i++)
            GameModeMenuScript.ScaleRectTransform(buttons[i], 0.333f + (0.1f * i));
        if(!RDUnityUberPlugin.canBuyIAP())
            restoreButton.SetActive(false);
        // The video button is shown only when ads are removed, and its caption is set only when it
        // is shown.
        videoButton.SetActive(GameSaveDataScript.sharedInstance().AdsRemoved);
        if(videoButton.activeInHierarchy)
            SetVideoButtonText();
    }

    void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape) && Time.timeScale == 0)
            BackToGame();
    }

    public void AdRemovalPurchase()
    {
        // Runs after a purchase that removes ads, and does nothing if the button is already
        // visible.
        if(!videoButton.activeInHierarchy)
        {
            videoButton.SetActive(true);
            SetVideoButtonText();
        }
    }

    void SetVideoButtonText()
    {
        if(GameSaveDataScript.sharedInstance().VideoOffers)
            videoButtonText.text = "Disable Video Offers"; 
        else
            videoButtonText.text = "Enable Video Offers"; 
    }

	public void BackToGame()
    {
        MainMenuScript.wasPaused();
        Time.timeScale = 1f; 
        gameObject.SetActive(false);
        clickSound.Play(clickAudioSource);
    }

    public void restoreIAPs()
    {
        RDUnityUberPlugin.RestorePurchases();
        clickSound.Play(clickAudioSource);
    }

    public void MoreGames()
    {
        clickSound.Play(clickAudioSource);
        RDUnityUberPlugin.MoreGames();
    }

    public void ToggleVideoSetting()
    {
        clickSound.Play(clickAudioSource);
        // The stored setting flips first, so the branch below and the caption read the new value.
        // Turning video offers off also disables videos and reports ad removal.
        GameSaveDataScript.sharedInstance().VideoOffers = !GameSaveDataScript.sharedInstance().VideoOffers;
        if(GameSaveDataScript.sharedInstance().VideoOffers)
            AdNetworkManagerScript.EnableVideoService();
        else
        {
            AdNetworkManagerScript.DisableVideosRequested();
            GameSaveDataScript.sharedInstance().NotifyOfAdRemoval();
        }
        SetVideoButtonText();
    }
}
