/*
 * Runs the main menu: it slides the side buttons in and out, swaps one button for another within a
 * slot, counts down to a timed skull prize, occasionally offers a rewarded video, and shows skull
 * balance, game mode, records and the level-up and last-score panels. Start loads saved state,
 * records each slot's start X, starts the PrizeCountdown coroutine and pops the buttons in. The
 * static prizeTime holds wall-clock seconds and is shared by the countdown, wasPaused and
 * gameOver; seconds spent paused collect in pauseAccumulation and later age timeSinceVideoReward.
 * Mode 3 tracks the level reached instead of a score.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;


public class MainMenuScript : MonoBehaviour {

	/// <summary>
	/// Indexed directly by game mode 1 to 3; setGameModeIcon uses index 0 when the saved mode is
	/// zero or below, so four entries are needed.
	/// </summary>
	public Sprite[] gameModeSprites;
	public Image gameModeButtonImage;

	private int activeGameMode = 1;

	/// <summary>
	/// Slot arrays: swapButtons replaces entries in place, so an index names a screen slot, not a
	/// fixed button, and hideButtons and popButtons act on whatever each slot holds.
	/// </summary>
	public RectTransform[] activeLeftButtons;
	public RectTransform[] activeRightButtons;

	/// <summary>
	/// Anchored X of each slot as captured in Start, indexed by slot, so the values still hold
	/// after swaps change which button fills the slot.
	/// </summary>
	private float[] leftStartX;
	private float[] rightStartX;


	/// <summary>
	/// Cached record and the mode it was read for; -1 means nothing loaded yet, and checkHighScores
	/// and LevelSwitch reload it when the modes differ.
	/// </summary>
	private int bestScore = -1;
	private int bestScoreGameMode = -1;

	private int lastGameMode = -1;
	private int lastGameScore = -1;

	public GameModeMenuScript gameModeMenu;
	public SettingsMenuScript settingsMenu;
	public HeadMenuScript headMenu;

	public TMP_Text bestScoreLabel;
	public TMP_Text prizeCountdownLabel;

	public GameObject headButton;
	public GameObject capsuleButton;
	public GameObject noAdsButton;
	public GameObject bottomSettingsButton;

	public GameObject prizeCountdownButton;
	public GameObject prizeButton;
	public GameObject videoRewardButton;

	public GameObject menuButton;
	public GameObject topSettingsButton;

	public GameObject playerDolly;

	public GameObject lastScorePanel;
	public TMP_Text lastScorePanelScore;
	public TMP_Text lastScoreCaption;

	public GameObject levelupPanel;
	public TMP_Text levelupCurrent;
	public TMP_Text levelupNext;

	public GameObject prizeDoublePanel;

	public Shooter shooterScript;
	public AudioSource clickAudioSource;
	public AudioEvent clickSound;
	public AudioEvent skullCredit;
	public AudioEvent skullSpawn;
	public AudioEvent skullMultiSpawn;
	public AudioEvent levelupSound;
	public GoalArea goalAreaScript;

	public Animator movingGoals;

	/// <summary>
	/// Guards OnApplicationFocus so it cannot start a countdown before Start has loaded
	/// prizeTargetTime.
	/// </summary>
	bool started;

	public int currentLevel = 0;
	/// <summary>
	/// Wall-clock second at which the prize becomes available, in the same units as prizeTime
	/// (ticks divided by TicksPerSecond), and persisted in save data.
	/// </summary>
	long prizeTargetTime;

	/// <summary>
	/// True between hideButtons and popButtons; HideAfterTween checks it so that tweens finishing
	/// after the menu has popped back do not deactivate buttons.
	/// </summary>
	bool menuHidden = false;

	/// <summary>
	/// False while a level switch is pending or after an interstitial was shown; canSkipPanel
	/// reports it.
	/// </summary>
	bool canDismissPanel;

	int lastPrizeAmount = 0;

	/// <summary>
	/// Balance the label currently shows; UpdateSkullBalance compares it with the saved balance to
	/// decide whether to play the credit sound.
	/// </summary>
	int skullLabelBalance = 0;

	/// <summary>
	/// Seconds that passed while the countdown was stopped; gameOver adds them to
	/// timeSinceVideoReward and clears them. prizeTime is static so the static wasPaused can
	/// advance it.
	/// </summary>
	public static long pauseAccumulation = 0L;
	static long prizeTime = 0L;

	public int timeSinceVideoReward = 0;
	/// <summary>
	/// Zero until a video reward is taken, then raises the offer thresholds in PrizeCountdown;
	/// regaining focus resets it.
	/// </summary>
	int videoRewardCount = 0;

	/// <summary>
	/// The running PrizeCountdown, or null when none runs: focus loss stops it, and it clears
	/// itself once the prize falls due.
	/// </summary>
	IEnumerator counter;

	private GoTween prizeWiggleTween;
	private GoTween headMenuWiggleTween;

	public float timeSinceSkull = 0;

	public GameObject skullRewardPrefab;

	public TMP_Text skullCounterText;
	public GameObject skullCounterImage;

	public TMP_Text levelProgressCaption;

	void Start () {
		// Load the saved target before the due check below; prizeTime must be current before
		// SetPrizeTargetTime, which measures from it.
		prizeTargetTime = GameSaveDataScript.sharedInstance().PrizeTargetTime;
		prizeTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

		// A zero or negative saved target means none exists yet, so one is derived from the prize
		// history.
		if (prizeTargetTime <= 0) {
			SetPrizeTargetTime ();
		}

		// If the prize is already due at launch, show the prize button at once, without animation.
		if (prizeTime >= prizeTargetTime) {
			swapButtons (prizeCountdownButton, prizeButton, false);
		}


		started = true;
		counter = PrizeCountdown ();
		StartCoroutine (counter);

		// The coroutine first updates the label only after one second, so it is filled in now.
		SetPrizeCountdownLabel ();

		// Syncing the shown balance first keeps UpdateSkullBalance from playing the credit sound
		// at startup.
		skullLabelBalance = GameSaveDataScript.sharedInstance().SkullBalance;

		UpdateSkullBalance ();

		if (GameSaveDataScript.sharedInstance ().AdsRemoved) {
			AdRemovalPurchase ();

		}

		if (!RDUnityUberPlugin.canBuyIAP() && noAdsButton.activeInHierarchy) {
			noAdsButton.SetActive (false);
		}

		headMenu.gameObject.SetActive (false);
		settingsMenu.gameObject.SetActive (false);
		gameModeMenu.gameObject.SetActive (false);

		headMenu.prizeOverlay.gameObject.SetActive(false);



        
        lastScorePanel.SetActive(false);
		lastScoreCaption.gameObject.SetActive (false);

		// Mode 1 is already the field's default, so only modes 2 and 3 go through ChangeGameMode;
		// values outside 1 to 3 are ignored here.
		int gameMode = GameSaveDataScript.sharedInstance ().SelectedGameMode;
		if (gameMode > 1 && gameMode <= 3) {
			ChangeGameMode (gameMode);
		}


		setGameModeIcon ();

		// Start positions must be captured before popButtons, which moves every slot and animates
		// it back to these values.
		leftStartX = new float[activeLeftButtons.Length];
		rightStartX = new float[activeRightButtons.Length];

		for (int i = 0; i < activeLeftButtons.Length; i++) {
			leftStartX [i] = activeLeftButtons [i].anchoredPosition.x;
		}
		for (int i = 0; i < activeRightButtons.Length; i++) {
			rightStartX [i] = activeRightButtons [i].anchoredPosition.x;
		}

		popButtons ();

		// A negative saved head means none was chosen, so the default head is used.
		int headType = GameSaveDataScript.sharedInstance ().SelectedHead;
		if (headType > -1) {
			headMenu.SetHead (headType);
		} else {
			headMenu.SetActiveHead (headMenu.defaultHead);
		}
        StartCoroutine(Test());
    }

	/// <summary>
	/// Stops the countdown when focus is lost. On regaining focus, a new countdown resyncs
	/// prizeTime from the clock, so time spent away still counts toward the prize. Resetting
	/// videoRewardCount brings back the shorter video-offer thresholds.
	/// </summary>
	void OnApplicationFocus(bool focused) {
		if (focused) {
			if (started) {
				if (counter == null) {
					prizeTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
					counter = PrizeCountdown ();
					StartCoroutine (counter);
					videoRewardCount = 0;
				}
			}
		} else {
			if (counter != null) {
				StopCoroutine (counter);
				counter = null;
			}

		}
	}					

	public void AdRemovalPurchase() {
		if (noAdsButton.activeInHierarchy) {
			noAdsButton.SetActive (false);
		}
		// The video button goes back to the countdown button when no rewarded video is on offer.
		if (videoRewardButton.activeInHierarchy && !AdNetworkManagerScript.OfferRewardedVideo()) {
			swapButtons (videoRewardButton, prizeCountdownButton, false);
		}
		if (prizeDoublePanel.activeInHierarchy && !AdNetworkManagerScript.OfferRewardedVideo()) {
			StartCoroutine (HidePanel (prizeDoublePanel));
		}
	}



	/// <summary>
	/// Moves prizeTime to now and banks the gap. Example: prizeTime 1000 and now 1030 adds 30 to
	/// pauseAccumulation.
	/// </summary>
	public static void wasPaused() {
		long lastTick = prizeTime;
		prizeTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

		pauseAccumulation += (prizeTime - lastTick);
	}

	public void UpdateSkullBalance() {
		// The credit sound plays only when the saved balance has risen above what the label shows.
		if (skullLabelBalance < GameSaveDataScript.sharedInstance().SkullBalance) {
			skullCredit.Play (clickAudioSource);
		}
		skullLabelBalance = GameSaveDataScript.sharedInstance().SkullBalance;

		skullCounterText.SetText (GameSaveDataScript.sharedInstance ().SkullBalance.ToString ());

		// At 100 skulls or more, the head button starts at -15 degrees and ping-pongs to +15
		// forever with one-second legs. The tween is created only once; dropping below 100
		// destroys it and rotates the button back to zero.
		if (GameSaveDataScript.sharedInstance ().SkullBalance >= 100) {
			if (headMenuWiggleTween == null) {
				headButton.transform.localRotation = Quaternion.Euler (0, 0, -15);
				headMenuWiggleTween = Go.to (headButton.transform, 1f, new GoTweenConfig ().localRotation (new Vector3 (0f, 0f, 15f)).setEaseType (GoEaseType.BackInOut).setIterations (-1, GoLoopType.PingPong));
			}
			if (headButton.activeInHierarchy) {
				headButton.GetComponentInChildren<Animator> ().SetBool ("throbbing", true);
			}
		} else if (headMenuWiggleTween != null) {
			headMenuWiggleTween.destroy ();
			headMenuWiggleTween = null;
			headButton.transform.rotationTo (0.2f, new Vector3 (0f, 0f, 0f));
			if (headButton.activeInHierarchy) {
				headButton.GetComponentInChildren<Animator> ().SetBool ("throbbing", false);
			}
		}
	}

	IEnumerator PrizeCountdown() {
        // Resync to the clock, then add one for each one-second wait until the target is reached.
        prizeTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		while (true) {
			yield return new WaitForSeconds (1f);

			prizeTime++;
			timeSinceVideoReward++;

			if (prizeTime >= prizeTargetTime) {
				// While the menu is hidden, the first right slot holding either the countdown or
				// the video button is found, and SwapWhenHidden waits for that button's hide tween
				// before swapping.
				if (menuHidden) {
					GameObject activeButton = null;
					for (int i = 0; i < activeRightButtons.Length; i++) {
						if (activeRightButtons [i].gameObject == prizeCountdownButton) {
							activeButton = prizeCountdownButton;
							break;
						} else if (activeRightButtons [i].gameObject == videoRewardButton) {
							activeButton = videoRewardButton;
							break;
						}
					}
					if (activeButton != null) {
						StartCoroutine (SwapWhenHidden (activeButton, prizeButton));
					}
				} else {
					// swapButtons returns false when the countdown button holds no slot, so the
					// video button is tried next.
					if (!swapButtons (prizeCountdownButton, prizeButton, true)) {
						swapButtons (videoRewardButton, prizeButton, true);
					}
				}
				prizeCountdownLabel.text = string.Empty;

				// A countdown restarted on focus may fall due again, so the old wiggle ends first.
				if (prizeWiggleTween != null) {
					prizeWiggleTween.destroy ();
				}
				// Same endless wiggle as the head button; PrizeAvailableClick destroys it.
				prizeButton.transform.localRotation = Quaternion.Euler (0, 0, -15);
				prizeWiggleTween = Go.to (prizeButton.transform, 1f, new GoTweenConfig ().localRotation (new Vector3 (0f, 0f, 15f)).setEaseType (GoEaseType.BackInOut).setIterations (-1, GoLoopType.PingPong));
				if (prizeButton.activeInHierarchy) {
					prizeButton.GetComponentInChildren<Animator> ().SetBool ("throbbing", true);
				}
				// Leaving the loop ends the coroutine and clears counter, which tells
				// PrizeAvailableClick to start a new countdown.
				break;
			} else {
				// Videos are offered only with more than 90 seconds left and more than 30 since
				// the last video. The window is 30 to 120 seconds at first and 180 to 300 after a
				// video has been taken.
				if (prizeTargetTime - prizeTime > 90 && timeSinceVideoReward > 30) {
					int videoMax = 120;
					int videoMin = 30;

					if (videoRewardCount > 0) {
						videoMin = 180;
						videoMax = 300;
					}


					if (!menuHidden && prizeCountdownButton.activeInHierarchy) {
						// Past videoMin there is a 1-in-10 chance each tick; past videoMax the
						// offer is certain if more than 120 seconds remain. Example: first offer,
						// 121 seconds since the last video and 200 seconds left gives a certain
						// swap if an offer is available.
						if ((UnityEngine.Random.Range (0, 10) == 0 && (timeSinceVideoReward > videoMin)) ||
							(prizeTargetTime - prizeTime > 120 && timeSinceVideoReward > videoMax)) {


							if (AdNetworkManagerScript.OfferRewardedVideo ()) {
								swapButtons (prizeCountdownButton, videoRewardButton, true);
							}
						}
					}
				}
				// A video button stays only while an offer exists; otherwise the countdown button
				// takes its slot back.
				if (videoRewardButton.activeInHierarchy && !AdNetworkManagerScript.OfferRewardedVideo()) {
					swapButtons (videoRewardButton, prizeCountdownButton, false);
				}
				if (prizeCountdownLabel.gameObject.activeInHierarchy) {
					SetPrizeCountdownLabel ();
				}
			}
		}
		counter = null;
	}

	void SetPrizeCountdownLabel() {
		// Splits the remaining seconds. Example: 3725 shows "1:02:05", 125 shows "2:05" and 45
		// shows "0:45".
		long hours = (prizeTargetTime - prizeTime) / 3600;
		long minutes = ((prizeTargetTime - prizeTime) / 60) % 60;
		long seconds = (prizeTargetTime - prizeTime) % 60;
		if (hours > 0) {
			prizeCountdownLabel.SetText (string.Format ("{0}:{1:00}:{2:00}", hours, minutes, seconds));
		} else if (minutes > 0) {
			prizeCountdownLabel.SetText (string.Format ("{0}:{1:00}", minutes, seconds));
		} else {
			prizeCountdownLabel.SetText (string.Format ("0:{0:00}", seconds));
		}
	}

    IEnumerator Test()
    {
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Polls every 0.1 s while the outgoing button is still active and the menu stays hidden. If
    /// the menu is still hidden, the swap is instant and the replacement is deactivated; popButtons
    /// activates it later. If the menu popped back meanwhile, the swap is animated.
    /// </summary>
    IEnumerator SwapWhenHidden(GameObject current, GameObject replacement) {
		while (current.activeInHierarchy) {
			yield return new WaitForSeconds (0.1f);
			if (!menuHidden) {
				break;
			}
		}

		if (menuHidden) {
			swapButtons (current, replacement, false);
			replacement.SetActive (false);
		} else {
			swapButtons (current, replacement, true);
		}
	}

	/// <summary>
	/// Searches the left slots, then the right, for current and puts replacement's RectTransform
	/// into the first matching slot; returns false if current fills no slot. localPositionTo is
	/// called with isRelative true. The incoming button is set to x -200 at half scale, then moved
	/// by leftStartX+200, so it ends at its start X. Example: start 50 gives -200 + 250 = 50.
	/// </summary>
	bool swapButtons(GameObject current, GameObject replacement, bool animated) {
		for (int i = 0; i < activeLeftButtons.Length; i++) {
			if (current == activeLeftButtons [i].gameObject) {
				RectTransform currentButton = activeLeftButtons [i];
				activeLeftButtons [i] = replacement.GetComponent<RectTransform> ();
				if (animated) {


					// If the outgoing button was inactive, for instance hidden with the menu, the
					// replacement is not activated and the incoming animation below is skipped.
					if (currentButton.gameObject.activeInHierarchy) {
						replacement.SetActive (true);
						currentButton.localPositionTo (0.3f, new Vector3 (-264f, 0f, 0f), true);
						GoTween tween = currentButton.scaleTo (0.4f, 0.5f);
                        tween.setOnCompleteHandler((c) =>
                        {
                            ((RectTransform)tween.target).gameObject.SetActive(false);
                        });
					}

					if (activeLeftButtons [i].gameObject.activeInHierarchy) {
						activeLeftButtons [i].anchoredPosition = changeX (currentButton.anchoredPosition, -200f);
						activeLeftButtons [i].localScale = new Vector3 (0.5f, 0.5f, 0.5f);

						activeLeftButtons [i].localPositionTo (0.5f, new Vector3 (leftStartX [i]+200f, 0f, 0f), true);
						activeLeftButtons [i].scaleTo (0.6f, 1f);
					}
				} else {
					// Without animation, the replacement is activated, the two buttons trade
					// anchored positions so the replacement lands on the slot's spot, and the
					// outgoing button is deactivated.
					replacement.SetActive (true);

					Vector2 swap = currentButton.anchoredPosition;
					currentButton.anchoredPosition = activeLeftButtons [i].anchoredPosition;
					activeLeftButtons [i].anchoredPosition = swap;
					current.gameObject.SetActive (false);
				}
				return true;
			}
		}

		for (int i = 0; i < activeRightButtons.Length; i++) {
			if (current == activeRightButtons [i].gameObject) {
				RectTransform currentButton = activeRightButtons [i];
				activeRightButtons [i] = replacement.GetComponent<RectTransform> ();
				if (animated) {


					if (currentButton.gameObject.activeInHierarchy) {
						replacement.SetActive (true);
						currentButton.localPositionTo (0.3f, new Vector3 (264f, 0f, 0f), true);

						GoTween tween = currentButton.scaleTo (0.4f, 0.5f);
						// Swaps involving the menu button finish through HideAfterTween, so the
						// outgoing button is deactivated only if the menu is still hidden when the
						// tween ends.
						if (current == menuButton || replacement == menuButton) {
                            tween.setOnCompleteHandler((c) =>
                            {
                                HideAfterTween(((RectTransform)tween.target).gameObject);
                            });
						} else {
                            tween.setOnCompleteHandler((c) =>
                            {
                                ((RectTransform)tween.target).gameObject.SetActive(false);
                            });
                        }
					}

					if (activeRightButtons [i].gameObject.activeInHierarchy) {
						// Mirror of the left side: the button starts at x 200 and moves by
						// rightStartX-200, ending at its start X.
						activeRightButtons [i].anchoredPosition = changeX (currentButton.anchoredPosition, 200f);
						activeRightButtons [i].localScale = new Vector3 (0.5f, 0.5f, 0.5f);

						activeRightButtons [i].localPositionTo (0.4f, new Vector3 (rightStartX [i]-200f, 0f, 0f), true);
						activeRightButtons [i].scaleTo (0.45f, 1f);
					}
				} else {
					replacement.SetActive (true);
					replacement.transform.localScale = new Vector3 (1f, 1f, 1f);
					Vector2 swap = currentButton.anchoredPosition;
					currentButton.anchoredPosition = activeRightButtons [i].anchoredPosition;
					activeRightButtons [i].anchoredPosition = swap;
					current.gameObject.SetActive (false);
				}
				return true;
			}
		}
		return false;
	}

	public void ChangeGameMode(int newGameMode) {
		// Accepts only modes 1 to 3. The sprite is set even when the mode is unchanged; a real
		// change loads that mode's record and resets the game state. Save data is written only
		// when it differs.
		if (newGameMode > 0 && newGameMode <= 3) {
			gameModeButtonImage.sprite = gameModeSprites [newGameMode];
			if (newGameMode != activeGameMode) {
				activeGameMode = newGameMode;
				shooterScript.gameMode = newGameMode;
				gameModeButtonImage.sprite = gameModeSprites [activeGameMode];

				setBestScoreForGameMode();

				ResetGameStateAndHeads ();
			}
			if (GameSaveDataScript.sharedInstance().SelectedGameMode != newGameMode) {
				GameSaveDataScript.sharedInstance().SelectedGameMode = newGameMode;
			}
		}
	}


	/// <summary>
	/// The panel shows the current level and the next one before LevelSwitch increments it after
	/// 0.3 s; until then the panel cannot be dismissed.
	/// </summary>
	public void LevelUp() {
		levelupPanel.SetActive (true);
		levelupPanel.GetComponent<Animator> ().Play ("LevelUpAnimation");
		levelupNext.SetText ((currentLevel + 1).ToString ());
		levelupCurrent.SetText (currentLevel.ToString ());
		canDismissPanel = false;

		StartCoroutine (LevelSwitch ());
	}

	public void PlayClick() {
		clickSound.Play (clickAudioSource);
	}

	IEnumerator LevelSwitch() {
		yield return new WaitForSeconds (0.3f);
		currentLevel++;
		ResetGameStateAndHeads ();
		canDismissPanel = true;

		// From level 7 on, an interstitial is tried, always if ShowAdAlready is true and otherwise
		// half the time. If one shows, the panel stays non-dismissible.
		if (currentLevel > 6) {
			if ((AdNetworkManagerScript.ShowAdAlready () || UnityEngine.Random.Range (0f, 1f) < 0.5f)) {
				if (AdNetworkManagerScript.ShowInterstitial ()) {
					canDismissPanel = false;
				}
			}
		}

		// Makes sure bestScore holds the mode-3 record before comparing. Example: record 7 and
		// currentLevel now 8 saves 8 as MaxLevelReached.
		if (bestScoreGameMode != 3) {
			bestScore = RecordForMode (3);
			bestScoreGameMode = 3;
		}
		if (currentLevel > bestScore) {
			bestScore = currentLevel;
			GameSaveDataScript.sharedInstance ().MaxLevelReached = bestScore;
		}

		yield return new WaitForSeconds (0.2f);

		levelupSound.Play (shooterScript.secondaryAudio);

	}

	void ResetGameStateAndHeads() {
		shooterScript.firstBallOfGame = true;
		goalAreaScript.score = 0;
		playerDolly.transform.localPosition = new Vector3 (0f, 0f, 0f);
		shooterScript.ResetHeadLocation ();
		shooterScript.ballCounter = 0;

		// The hide animation plays only when the combo meter is not in its "New State" state.
		if (!shooterScript.comboMeter.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("New State"))
			shooterScript.comboMeter.GetComponent<Animator> ().Play ("ComboBarHide");

		movingGoals.Play ("StationaryHoop");
		movingGoals.SetBool("keepMoving", false);
	}

	void ResetHeads() {

	}

	void setGameModeIcon() {
		int currentMode = GameSaveDataScript.sharedInstance ().SelectedGameMode;

		// A saved mode of zero or below falls back to mode 1 but shows sprite 0. Mode 4 or higher
		// leaves the sprite unchanged and becomes active, and RecordForMode then returns -1 for
		// it.
		if (currentMode <= 0) {

			currentMode = 1;
			gameModeButtonImage.sprite = gameModeSprites [0];
		} else if (currentMode < 4) {
			gameModeButtonImage.sprite = gameModeSprites [currentMode];
		}

		if (currentMode != activeGameMode) {
			activeGameMode = currentMode;
		}
		setBestScoreForGameMode ();

	}

	public int RecordForMode(int gameMode) {
		switch (gameMode) {
		case 1:
			return GameSaveDataScript.sharedInstance().EndlessHighscore;
		case 2:
			return GameSaveDataScript.sharedInstance().RapidFireHighscore;
		case 3:
			return GameSaveDataScript.sharedInstance().MaxLevelReached;
		default:
			return -1;
		}
	}

	public void ScoresChangedInCloud() {
		// setBestScoreForGameMode overwrites currentLevel in mode 3, so the level in progress is
		// saved and restored around the call.
		int prevLevel = currentLevel;
		setBestScoreForGameMode ();
		currentLevel = prevLevel;
	}

	void setBestScoreForGameMode() {
		bestScore = RecordForMode(activeGameMode);
		bestScoreGameMode = activeGameMode;

		// Mode 3 shows the level, at least 1, and restarts currentLevel from it; the other modes
		// show their best score.
		if (activeGameMode == 3) {
			if (bestScore <= 0) {
				bestScore = 1;
			}
			bestScoreLabel.SetText ("<sprite=0> LEVEL: " + bestScore + " <sprite=0>");
			currentLevel = bestScore;
		} else {
			bestScoreLabel.SetText ("<sprite=0> BEST: " + bestScore + " <sprite=0>");
		}

	}

	/// <summary>
	/// Sets menuHidden first, so the HideAfterTween completions deactivate buttons only if no
	/// popButtons has run in the meantime. Left slots all leave; right slots leave only if they are
	/// active and not the top settings button, which is swapped for the menu button instead.
	/// </summary>
	public void hideButtons() {
		menuHidden = true;
		for (int i = 0; i < activeLeftButtons.Length; i++) {			
			activeLeftButtons [i].localPositionTo (0.33f, new Vector3 (-255f, 0f, 0f), true);
			GoTween tween = activeLeftButtons [i].scaleTo (0.4f, 0.5f);
            tween.setOnCompleteHandler((c) =>
            {
                HideAfterTween(((RectTransform)tween.target).gameObject);
            });
        }

		for (int i = 0; i < activeRightButtons.Length; i++) {
			if (activeRightButtons[i].gameObject.activeInHierarchy && activeRightButtons[i].gameObject != topSettingsButton) {
				activeRightButtons [i].localPositionTo (0.33f, new Vector3 (255f, 0f, 0f), true);
				GoTween tween = activeRightButtons [i].scaleTo (0.4f, 0.5f);
                tween.setOnCompleteHandler((c) =>
                {
                    HideAfterTween(((RectTransform)tween.target).gameObject);
                });

            }
		}

		swapButtons (topSettingsButton, menuButton,true);

        // During play the live score label replaces the best-score label and the last-score
        // caption.
        if (bestScoreLabel.gameObject.activeInHierarchy) {
            shooterScript.scoreLabel.SetActive (true);
			bestScoreLabel.gameObject.SetActive (false);
			if (lastScoreCaption.gameObject.activeInHierarchy) {
				lastScoreCaption.gameObject.SetActive (false);
			}
		}

	}

	void HidePanels() {
		if (lastScorePanel.activeInHierarchy) {
			StartCoroutine (HidePanel (lastScorePanel));
		}
		if (levelupPanel.activeInHierarchy) {
			StartCoroutine (HidePanel (levelupPanel));
		}
		if (prizeDoublePanel.activeInHierarchy) {
			StartCoroutine (HidePanel (prizeDoublePanel));
		}
	}

	public bool isPanelVisible() {
		return lastScorePanel.activeInHierarchy || levelupPanel.activeInHierarchy;
	}

	public bool canSkipPanel() {
		// Both branches return canDismissPanel.
		if (activeGameMode == 3 && levelupPanel.activeInHierarchy) {
			return canDismissPanel;
		}
		return canDismissPanel;
	}

	public void startingThrow() {
		HidePanels ();

		// In mode 3, the first ball of a game jumps the level up to the saved MaxLevelReached if
		// it lags behind.
		if (shooterScript.firstBallOfGame && activeGameMode == 3 && currentLevel < GameSaveDataScript.sharedInstance().MaxLevelReached) {
			currentLevel = GameSaveDataScript.sharedInstance().MaxLevelReached;
		}
	}

	/// <summary>
	/// Slides the panel to x -800 over 0.2 s using unscaled time, then deactivates it after 0.2
	/// real seconds, so it works while the game is paused. The panel needs a DisableAfterAnimation
	/// component; InFrame ensures the disappear sound plays only once per showing.
	/// </summary>
	IEnumerator HidePanel(GameObject panel) {
		panel.GetComponent<Animator> ().Stop ();
		Go.to (panel.transform, 0.2f, new GoTweenConfig ().anchoredPosition (new Vector2 (-800f, (panel.transform as RectTransform).anchoredPosition.y))
			.setUpdateType (GoUpdateType.TimeScaleIndependentUpdate));
		DisableAfterAnimation panelScript = panel.GetComponent<DisableAfterAnimation> ();
		if (panelScript.InFrame) {
			panelScript.disappearSound.Play (clickAudioSource);
			panelScript.InFrame = false;
		}
		yield return new WaitForSecondsRealtime (0.2f);
		panel.SetActive (false);
	}

	void HideAfterTween(GameObject go) {
		if (menuHidden) {
			go.SetActive (false);
		}
	}

	/// <summary>
	/// Clears menuHidden, activates each slot, places it at x ±200 at half scale, then moves it
	/// back to its start X. The durations grow 0.1 s per index, so slots arrive staggered; for
	/// example, slot 2 takes 0.7 s. The no-ads slot is skipped when ads are removed or purchases
	/// are unavailable.
	/// </summary>
	void popButtons() {
        menuHidden = false;
        for (int i = 0; i < activeLeftButtons.Length; i++) {
            activeLeftButtons[i].gameObject.SetActive(true);
            activeLeftButtons[i].anchoredPosition = changeX(activeLeftButtons[i].anchoredPosition, -200f);
            activeLeftButtons[i].localScale = new Vector3(0.5f, 0.5f, 0.5f);
            activeLeftButtons[i].localPositionTo(0.5f + 0.1f * i, new Vector3(leftStartX[i] + 200f, 0f, 0f), true);
            activeLeftButtons[i].scaleTo(0.6f + 0.05f * i, 1f);
        }

        for (int i = 0; i < activeRightButtons.Length; i++) {
			if (activeRightButtons[i].gameObject == noAdsButton && (GameSaveDataScript.sharedInstance().AdsRemoved || !RDUnityUberPlugin.canBuyIAP())) {
				continue;
			}

			activeRightButtons [i].gameObject.SetActive (true);
			activeRightButtons [i].anchoredPosition = changeX (activeRightButtons [i].anchoredPosition, 200f);
			activeRightButtons [i].localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			activeRightButtons [i].localPositionTo (0.5f + 0.1f * i, new Vector3 (rightStartX [i] - 200f, 0f, 0f), true);
			activeRightButtons [i].scaleTo (0.6f + 0.05f * i, 1f);

		}

		UpdateSkullBalance ();

		if (prizeButton.activeInHierarchy) {
			prizeButton.GetComponentInChildren<Animator> ().SetBool ("throbbing", true);
		}
	}

	/// <summary>
	/// Vector2 is a struct, so only the copy passed in is changed and returned.
	/// </summary>
	Vector2 changeX(Vector2 current, float newX) {
		current.x = newX;
		return current;
	}

	public void couldSpawnSkull() {
		// Needs more than 2 seconds since the last skull and at least one ball thrown, then passes
		// a 1-in-3 chance. The balance rises at once, but the label updates 2 s later through
		// AddSkull, which also plays the credit sound.
		if (timeSinceSkull > 2.0f && shooterScript.ballCounter > 0 && UnityEngine.Random.Range(0, 3) == 0) {
			GameObject skull = ObjectPoolManager.GetOrInstantiate (ObjectPoolManager.SKULL_POOL, skullRewardPrefab.transform.position, Quaternion.identity);
			skull.GetComponent<AnimTweenOutScript> ().target = skullCounterImage.transform as RectTransform;
			if (!AnimTweenOutScript.figuredIt) {
				skull.GetComponent<AnimTweenOutScript> ().Initialize ();
			}
			skull.GetComponent<AnimTweenOutScript> ().Animate ();
			skull.GetComponent<AnimTweenOutScript> ().skullAudioSource = shooterScript.secondaryAudio;
			StartCoroutine (AddSkull ());
			GameSaveDataScript.sharedInstance ().SkullBalance++;
			timeSinceSkull = 0;
			skullSpawn.Play (clickAudioSource);
		}
	}

	IEnumerator AddSkull() {
		yield return new WaitForSeconds (2f);
		UpdateSkullBalance ();
	}

	public void gameOver() {
        // && binds tighter than ||: the panel shows for any score above 0 outside mode 3, and for
        // a score of 3 or more in any mode. Example: mode 3 with score 2 shows no panel. An
        // interstitial follows always if ShowAdAlready is true, otherwise a quarter of the time.
        if (goalAreaScript.score > 0 && activeGameMode != 3 || goalAreaScript.score >= 3)
        {
            lastScorePanel.SetActive(true);
            lastScorePanel.GetComponent<Animator>().Play("LastScoreAnimation");
            canDismissPanel = true;
            if ((AdNetworkManagerScript.ShowAdAlready() || UnityEngine.Random.Range(0f, 1f) < 0.25f))
            {
                if (AdNetworkManagerScript.ShowInterstitial())
                {
                    canDismissPanel = false;
                }
            }
        }

        lastScoreCaption.gameObject.SetActive (true);
		lastScoreCaption.alpha = 0f;

		bestScoreLabel.gameObject.SetActive (true);
		shooterScript.scoreLabel.SetActive (false);

		Go.to (lastScoreCaption, 1f, new GoTweenConfig ().floatProp ("alpha", 1f));

		// Captured before ResetGameStateAndHeads zeroes goalAreaScript.score.
		lastGameScore = goalAreaScript.score;
		lastGameMode = shooterScript.gameMode;
		lastScoreCaption.SetText ("LAST: " + lastGameScore);
		lastScorePanelScore.SetText (lastGameScore.ToString ());
            
        ResetGameStateAndHeads();

		checkHighScores ();

		menuClick ();

		// With the countdown stopped, prizeTime is stale, so the gap since it last moved is banked
		// like a pause.
		if (counter == null) {
			long lastTick = prizeTime;
			prizeTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

			pauseAccumulation += (prizeTime - lastTick);
		}
		if (pauseAccumulation > 0) {
			timeSinceVideoReward += (int)pauseAccumulation;
			pauseAccumulation = 0;
			// A negative sum means the int overflowed; it is set to the maximum so the
			// elapsed-time checks still pass.
			if (timeSinceVideoReward < 0) {
				timeSinceVideoReward = int.MaxValue;
			}
		}


	}

	void checkHighScores() {
		// Loads the record for the mode just played if the cached one belongs to another mode.
		// Mode 3 compares currentLevel rather than the score.
		if (bestScoreGameMode != lastGameMode) {
			bestScore = RecordForMode (lastGameMode);
			bestScoreGameMode = lastGameMode;
		}
		bool newHighScore = false;
		if (lastGameMode != 3) {
			if (bestScore < lastGameScore) {
				bestScore = lastGameScore;
				newHighScore = true;
			}
		} else {
			if (currentLevel > bestScore) {
				bestScore = currentLevel;
				newHighScore = true;
			}
		}
		if (newHighScore) {
			switch (lastGameMode) {
			case 1:
				GameSaveDataScript.sharedInstance ().EndlessHighscore = bestScore;
				break;
			case 2:
				GameSaveDataScript.sharedInstance ().RapidFireHighscore = bestScore;
				break;
			case 3:
				GameSaveDataScript.sharedInstance ().MaxLevelReached = bestScore;
				break;
			default:
				break;
			}
		}
		if (activeGameMode == 3) {
			if (bestScore <= 0) {
				bestScore = 1;
			}
			bestScoreLabel.SetText ("<sprite=0> LEVEL: " + bestScore + " <sprite=0>");
		} else {
			bestScoreLabel.SetText ("<sprite=0> BEST: " + bestScore + " <sprite=0>");
		}
	}

	/// <summary>
	/// Visual only: each skull appears near a fixed point with small random jitter and gets its
	/// index for burst timing. Callers change the balance themselves.
	/// </summary>
	void RewardSkulls(int count) {
		for (int i = 0; i < count; i++) {
			GameObject skull = ObjectPoolManager.GetOrInstantiate (ObjectPoolManager.SKULL_POOL, skullRewardPrefab.transform.position, Quaternion.identity);
			skull.GetComponent<AnimTweenOutScript> ().target = skullCounterImage.transform as RectTransform;
			if (!AnimTweenOutScript.figuredIt) {
				skull.GetComponent<AnimTweenOutScript> ().Initialize ();
			}
			skull.transform.position = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), 2.55f + UnityEngine.Random.Range(-0.025f, 0.025f), 1f);
			skull.GetComponent<AnimTweenOutScript> ().skullAudioSource = shooterScript.secondaryAudio;
			skull.GetComponent<AnimTweenOutScript> ().AnimateInBurst (i);
		}
		StartCoroutine (PlayRewardSound ());
	}

	IEnumerator PlayRewardSound() {
		yield return new WaitForSeconds (0.2f);
		skullMultiSpawn.Play (shooterScript.baseZombieAudio);
	}

	/// <summary>
	/// Blocks taps for 2 real seconds, then returns the slot to the countdown button. When the menu
	/// is hidden, SwapWhenHidden takes over and the button is re-enabled at once; otherwise the 0.5
	/// s wait lets the animated swap finish first.
	/// </summary>
	IEnumerator ReplacePrizeButton(GameObject button) {
		Button buttonScript = button.GetComponentInChildren<Button> ();
		buttonScript.enabled = false;
		yield return new WaitForSecondsRealtime(2f);
		if (menuHidden) {
			StartCoroutine (SwapWhenHidden (button, prizeCountdownButton));
		} else {
			swapButtons (button, prizeCountdownButton, true);
			yield return new WaitForSecondsRealtime (0.5f);
		}
		buttonScript.enabled = true;
	}

	IEnumerator ShowPrizeDoublePanel() {
		yield return new WaitForSeconds (0.5f);
		// Skipped if the menu was hidden during the delay; the buttons are re-enabled because
		// DoublePrize disables them.
		if (!menuHidden) {
			prizeDoublePanel.SetActive (true);
			prizeDoublePanel.GetComponent<Animator> ().Play ("PrizeDoublePanelTimerBar");
			Button[] buttons = prizeDoublePanel.GetComponentsInChildren<Button> ();
			for (int i = 0; i < buttons.Length; i++) {
				buttons [i].enabled = true;
			}
		}
	}

	void SetPrizeTargetTime() {
		// Waits grow with PrizeCount: 0 gives 90 s, 1 gives 5 min, 2 gives 18 min, 3 gives 45 min,
		// 4 gives 2 h, and 5 or more gives 6 h.
		int secondsToWait = 6 * 60 * 60;
		long lastPrizeTime = GameSaveDataScript.sharedInstance ().LastPrizeTime;
		int prizeNum = GameSaveDataScript.sharedInstance ().PrizeCount;

		if (prizeNum < 5) {
			switch (prizeNum) {
			case 0:
				secondsToWait = 90;
				break;
			case 1:
				secondsToWait = 5 * 60;
				break;
			case 2:
				secondsToWait = 18 * 60;
				break;
			case 3:
				secondsToWait = 45 * 60;
				break;
			case 4:
				secondsToWait = 2 * 60 * 60;
				break;
			default:
				break;
			}
		}

		// Counted from the last prize when there is one, capped at 48 hours past prizeTime.
		// Example: PrizeCount 2 and last prize at second 10000 gives a target of 11080.
		if (lastPrizeTime > 0) {
			prizeTargetTime = lastPrizeTime + secondsToWait;

			if (prizeTargetTime - prizeTime > 48 * 60 * 60) {
				prizeTargetTime = prizeTime + (48 * 60 * 60);
			}
		} else {
			prizeTargetTime = prizeTime + secondsToWait;
		}

		GameSaveDataScript.sharedInstance ().PrizeTargetTime = prizeTargetTime;
	}

	//------- Button Clicks ---------

	public void menuClick() {
		// An instant swap brings the top settings button back before popButtons animates every
		// slot in, including the restored one.
		swapButtons (menuButton, topSettingsButton,false);
		popButtons ();
		shooterScript.launchUI = true;
	}

	public void HeadMenuClick() {
		headMenu.ShowMenu ();
		PlayClick ();
		HidePanels ();
	}

	public void BestScoreClick() {
		PlayClick ();
	}

	public void MenuButtonClick() {
		menuClick ();
		PlayClick ();
	}
		
	public void GameModeClick() {
		gameModeMenu.ShowMenu ();
		PlayClick ();
		HidePanels ();
	}

	public void SettingsClick() {
		settingsMenu.ShowMenu ();
		PlayClick ();
        HidePanels();
	}
		
	public void NoAdsClick() {
		RDUnityUberPlugin.IAPPurchase ("com.alsatix.zombiethrow.ads");
		Debug.Log ("Do IAP");
		PlayClick ();
	}

	/// <summary>
	/// Resets the video timers and then restores the countdown button. If ShowRewardedVideo returns
	/// false, the reward is granted here at once.
	/// </summary>
	public void VideoRewardClick() {
		Debug.Log ("Do Video");
		timeSinceVideoReward = 0;
		videoRewardCount++;
		pauseAccumulation = 0;
		StartCoroutine (ReplacePrizeButton (videoRewardButton));
		PlayClick ();

        if (!AdNetworkManagerScript.ShowRewardedVideo ("skullbonus")) {
			VideoRewardEarned ("skullbonus");
        }
   	}

    public void PrizeAvailableClick() {
		if (prizeWiggleTween != null) {
			prizeWiggleTween.destroy ();
			prizeWiggleTween = null;
			prizeButton.transform.rotationTo (0.2f, new Vector3 (0f, 0f, 0f));
			prizeButton.GetComponentInChildren<Animator> ().SetBool ("throbbing", false);
		}

		Debug.Log ("Give prize");
		// Shows 13 flying skulls but credits 75 to 84, because Random.Range with ints excludes its
		// upper bound. The amount is kept for a possible doubling.
		RewardSkulls (13);
		lastPrizeAmount = 75 + UnityEngine.Random.Range(0, 10);
		GameSaveDataScript.sharedInstance ().SkullBalance += lastPrizeAmount;
		StartCoroutine (AddSkull ());

		// PrizeCount is read before it is incremented, so the doubling panel appears from the
		// second prize on, and only when a video is on offer.
		if (GameSaveDataScript.sharedInstance ().PrizeCount > 0 && AdNetworkManagerScript.OfferRewardedVideo()) {
			StartCoroutine (ShowPrizeDoublePanel ());
		}

		// prizeTime must be current before SetPrizeTargetTime, which measures the cap from it.
		prizeTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
		GameSaveDataScript.sharedInstance ().LastPrizeTime = prizeTime;
		GameSaveDataScript.sharedInstance ().PrizeCount++;
		SetPrizeTargetTime ();

		// The countdown ended itself when the prize fell due, so a new one is started for the next
		// prize.
		if (counter == null) {
			counter = PrizeCountdown ();
			StartCoroutine (counter);
		}

		StartCoroutine (ReplacePrizeButton (prizeButton));
		PlayClick ();

	}

	public void VideoRewardEarned(string reward) {
		// "skullbonus" adds 20 with 5 visual skulls, "doubleskulls" adds the last prize amount
		// again, and unknown rewards are ignored.
		switch (reward) {
			case "skullbonus":
			RewardSkulls (5);
			GameSaveDataScript.sharedInstance ().SkullBalance += 20;
			StartCoroutine (AddSkull ());
			break;
			case "doubleskulls":
			RewardSkulls (13);

			GameSaveDataScript.sharedInstance ().SkullBalance += lastPrizeAmount;
			StartCoroutine (AddSkull ());
			break;
		default:
			break;
		}
	}

	public void DoublePrize() {
		// Acts only while the panel is visible and a prize amount has been recorded; the buttons
		// are disabled so further taps do nothing while the panel hides.
		if (prizeDoublePanel.activeInHierarchy) {
			if (lastPrizeAmount > 0) {
				prizeDoublePanel.GetComponent<Animator> ().Stop ();
				Button[] buttons = prizeDoublePanel.GetComponentsInChildren<Button> ();
				for (int i = 0; i < buttons.Length; i++) {
					buttons [i].enabled = false;
				}
				timeSinceVideoReward = 0;
				videoRewardCount++;
				pauseAccumulation = 0;

                if (!AdNetworkManagerScript.ShowRewardedVideo("doubleskulls")) {
                    VideoRewardEarned("doubleskulls");
                }
				StartCoroutine (HidePanel (prizeDoublePanel));
				PlayClick ();
			}
		}
	}

	public void CapsuleClick() {
		headMenu.ShowPrizeScreen ();
		PlayClick ();
	}
}
