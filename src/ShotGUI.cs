/*
 * Each frame, shows either the goal area's score or, when the shooter's game mode is 3, the main
 * menu's current level as "Lv. N" in one text, changing the font size when it switches between the
 * two. In mode 3, from level 3 up and with a positive score, the score also appears in the menu's
 * level progress caption, which fades in. Otherwise that caption fades out and is deactivated. One
 * stored coroutine handle and the fadingOut flag record which fade is running, so a fade in the
 * other direction is stopped before a new one starts.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ShotGUI : MonoBehaviour
{
    public Shooter shooter;
    public GoalArea goalArea;
    public TMP_Text textScore;
    /// <summary>
    /// Holds either the last score or the last level number shown, so shownScoreIsLevel says which
    /// of the two it is.
    /// </summary>
    private int shownScore;
    private int shownProgress;
    private bool shownScoreIsLevel;
    private IEnumerator levelProgressFadeProcess;
    private bool fadingOut;

    private void Update()
    {
        // The shownScoreIsLevel check forces a redraw when leaving level display even if the
        // numbers match, for example score 3 after showing level 3.
        if ((shownScore != goalArea.score) || shownScoreIsLevel)
        {
            if (shooter.gameMode != 3)
            {
                if (shownScoreIsLevel)
                {
                    textScore.fontSize = 160f;
                }
                shownScoreIsLevel = false;
                shownScore = goalArea.score;
                textScore.text = shownScore.ToString();
            }
        } // if

        if (shooter.gameMode == 3)
        {
            // The shownScoreIsLevel check forces "Lv." text even when the level equals the score
            // last shown.
            if ((shownScore != shooter.mainMenu.currentLevel) || !shownScoreIsLevel)
            {
                if (!shownScoreIsLevel)
                {
                    textScore.fontSize = 100f;
                }
                shownScoreIsLevel = true;
                shownScore = shooter.mainMenu.currentLevel;
                textScore.text = "Lv. " + shooter.mainMenu.currentLevel.ToString();
            }

            if ((shooter.mainMenu.currentLevel > 2) && (goalArea.score > 0))
            {
                if (!shooter.mainMenu.levelProgressCaption.gameObject.activeInHierarchy)
                {
                    shooter.mainMenu.levelProgressCaption.gameObject.SetActive(true);
                    shooter.mainMenu.levelProgressCaption.alpha = 0f;

                    levelProgressFadeProcess = FadeInLevelProgress();
                    StartCoroutine(levelProgressFadeProcess);
                }
                else if ((levelProgressFadeProcess != null) && fadingOut)
                {
                    StopCoroutine(levelProgressFadeProcess);
                    levelProgressFadeProcess = FadeInLevelProgress();
                    StartCoroutine(levelProgressFadeProcess);
                }

                if (shownProgress != goalArea.score)
                {
                    shownProgress = goalArea.score;
                    shooter.mainMenu.levelProgressCaption.text = shownProgress.ToString();
                }
            }
            else
            {
                if (shooter.mainMenu.levelProgressCaption.gameObject.activeInHierarchy)
                {
                    // A running fade-in is stopped so the fade-out can replace it, while a
                    // fade-out already running is left to finish.
                    if ((levelProgressFadeProcess != null) && !fadingOut)
                    {
                        StopCoroutine(levelProgressFadeProcess);
                        levelProgressFadeProcess = null;
                    }

                    if (levelProgressFadeProcess == null)
                    {
                        levelProgressFadeProcess = FadeOutLevelProgress();
                        StartCoroutine(levelProgressFadeProcess);
                    }
                }
            }

        } // if
        else
        {
            if (shooter.mainMenu.levelProgressCaption.gameObject.activeInHierarchy)
            {
                if ((levelProgressFadeProcess != null) && !fadingOut)
                {
                    StopCoroutine(levelProgressFadeProcess);
                    levelProgressFadeProcess = null;
                }

                if (levelProgressFadeProcess == null)
                {
                    levelProgressFadeProcess = FadeOutLevelProgress();
                    StartCoroutine(levelProgressFadeProcess);
                }
            }
        }
    }

    private IEnumerator FadeInLevelProgress()
    {
        fadingOut = false;
        float alpha = shooter.mainMenu.levelProgressCaption.alpha;
        while (alpha < 1f)
        {
            // Alpha rises 2 per second, so a full fade from 0 takes about half a second. The last
            // step can overshoot 1.
            alpha += Time.deltaTime * 2f;
            shooter.mainMenu.levelProgressCaption.alpha = alpha;
            yield return null;
        }

        // Clearing the handle tells Update that no fade is running, which lets a later fade-out
        // start.
        levelProgressFadeProcess = null;
    }

    private IEnumerator FadeOutLevelProgress()
    {
        fadingOut = true;
        float alpha = shooter.mainMenu.levelProgressCaption.alpha;
        while (alpha > 0f)
        {
            alpha -= Time.deltaTime * 2f;
            shooter.mainMenu.levelProgressCaption.alpha = alpha;
            yield return null;
        }

        // Deactivating makes activeInHierarchy false, so Update's next fade-in starts by resetting
        // alpha to 0.
        shooter.mainMenu.levelProgressCaption.gameObject.SetActive(false);
        levelProgressFadeProcess = null;
    }
}
