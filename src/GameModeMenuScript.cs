using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Pause menu: freezes time while open and lists the record for each game mode.
/// </summary>
public class GameModeMenuScript : MonoBehaviour {
	public GameObject topCaption;
	public GameObject[] gameModeButtons, scoreObjects;
	public TMP_Text[] scoreLabels;

	public MainMenuScript menuScript;
	public GameObject backButton;
	
	///a public method which is used to show the game mode menu
	public void ShowMenu()
	{
		Image img = GetComponent<Image>();
        // Start fully transparent so the backdrop fades in from zero.
        img.canvasRenderer.SetAlpha(0);
		gameObject.SetActive(true);
		// Time stops here, so all tweens and the fade must run on unscaled time.
		Time.timeScale = 0;
        StartCoroutine(FadeIn(img, 3f, 0.8f));
		
		MoveRectTransform(topCaption, 0, -150, 0.3f);
		MoveRectTransform(backButton, 150, 0, 0.3f);
		for (int i=0; i<gameModeButtons.Length; i++) {
			// Later buttons take longer, e.g. button 0 takes 0.333s and button 2 takes 0.533s,
			// giving a staggered pop-in.
			ScaleRectTransform(gameModeButtons[i], 0.333f+0.1f*i); 
		}
		
		ScoresChangedInCloud();
	}
	
	/// <summary>
	/// The coroutine to fade the UI Backdrop image
	/// </summary>
	/// <param name="image">Image.</param>
	/// <param name="multiplier">Fade speed per second.</param>
	/// <param name="targetAlpha">Target alpha.</param>
    public static IEnumerator FadeIn(Image image, float multiplier, float targetAlpha)
    {
        //initialize and declare the variables
        float alpha = 0;

        //finish fading once the target alpha is reached
        while (alpha < targetAlpha)
        {
            // Unscaled time keeps the fade running while timeScale is 0; at multiplier 3 reaching
            // 0.8 takes about 0.27s.
            alpha += multiplier * Time.unscaledDeltaTime;
            if (alpha>targetAlpha) alpha = targetAlpha;

            //set the alpha of the backdrop image
            image.canvasRenderer.SetAlpha(alpha);
            yield return null;
        }
    }
	
	void Update()
	{
		//if the Escape key is pressed then call the BackToGame method
		if (Input.GetKeyUp(KeyCode.Escape) && Time.timeScale == 0f)
			BackToGame();
	}
	
	///a public method which is used to return to the game from the menu
	public void BackToGame()
	{
		MainMenuScript.wasPaused(); 
		Time.timeScale = 1;
		gameObject.SetActive(false);
		
		menuScript.PlayClick();
	}
	
	public void ScoresChangedInCloud() {
		// Modes are numbered 1 to 3 while labels are zero-based, hence i-1.
		for (int i = 1; i <= 3; i++) {
			int total = menuScript.RecordForMode(i);
			// Mode 3 shows at least 1 even with no record saved.
			if (i==3 && total==0) {
				total = 1;
			}
			scoreLabels[i-1].SetText( total.ToString() );
		}
	}
	
	public void GameModeButton(int gameMode) {
		menuScript.ChangeGameMode(gameMode);
		BackToGame();
	}
	
	
	/// <summary>
	/// Offsets the element by (x, y) and tweens it back to where it started, so callers pass the
	/// offset, not the target.
	/// </summary>
	public static GoTween MoveRectTransform(GameObject item, float x, float y, float duration) {
		RectTransform rt = item.GetComponent<RectTransform>(); 
		Vector2 pos = rt.anchoredPosition;
		Vector2 tmp = pos;
		tmp.y-=y;
		tmp.x-=x;
		rt.anchoredPosition = tmp;
		return Go.to(rt, duration, new GoTweenConfig().anchoredPosition( pos ).setEaseType(GoEaseType.SineIn).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
	}
	
	public static void ScaleRectTransform(GameObject item, float duration) {
		RectTransform rt = item.GetComponent<RectTransform>(); 
		Vector3 scale = rt.localScale;
		Vector3 tmp = scale;
		// Only x and y shrink to 0.1; z keeps its original value.
		tmp.x=0.1f;
		tmp.y=0.1f;
		rt.localScale = tmp;
		Go.to(rt, duration, new GoTweenConfig().scale( scale ).setEaseType(GoEaseType.BackInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
	}
}
