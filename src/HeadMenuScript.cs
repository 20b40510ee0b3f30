/*
 * Drives a head-picker and head-shop menu. On first use it builds one list item per head from a
 * template and reads ownership from the save data. It then lays out either the owned heads or, in
 * shop mode, the unowned ones in a grid inside a scroll view. Opening the menu pauses the game
 * with a time scale of zero, and BackToGame or Escape first steps back from the shop view to the
 * owned list and then closes the menu. Picking an owned head applies its mesh and material and
 * stores the choice. Purchase and cloud-unlock callbacks reload ownership and then refresh the
 * list or step back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class HeadMenuScript : MonoBehaviour {
    public GameObject topCaption;
    public GameObject backButton;
    public GameObject cartButton;
    public GameObject buyButton;
    public TMP_Text topCaptionLabel;
    public TMP_Text headNameCaption;
    public TMP_Text headDescriptionCaption;
    public TMP_Text headPriceCaption;

    public RectTransform bottomInfoPanel;
    public RectTransform scrollView;
    public RectTransform scrollContent;
    /// <summary>
    /// Scroll view height recorded when the shop opens, restored by BackToGame when leaving the
    /// shop.
    /// </summary>
    private float restoreScrollSize;
    /// <summary>
    /// Scroll view height minus the bottom info panel's height, applied half a second after the
    /// shop opens.
    /// </summary>
    private float smallerScrollSize;

    /// <summary>
    /// Panel position captured in Awake, before any slide animation moves it, so each shop opening
    /// can start from it.
    /// </summary>
    private Vector2 bottomPanelPosition;

    public GameObject spendSkullsPlaceholder;
    public GameObject spendSkullsButton;
    public GameObject getMoreHeadsButton;
    public GameObject headTemplate;
    public GameObject divider;
    public GameObject selection;
    public GameObject selectionLabel;
    public TMP_Text selectionLabelText;

    public int defaultHead = 13;
    public int headCount = 30;
    /// <summary>
    /// Head picked in shop mode; -1 means none is picked yet.
    /// </summary>
    public int selectedHead = -1;
    /// <summary>
    /// Guards CreateHeads, which destroys the template and so can only run once.
    /// </summary>
    private bool createdHeads = false;
    private HeadListItemScript[] headList;
    /// <summary>
    /// Parallel to headList; index 0 is always treated as owned.
    /// </summary>
    private bool[] headsOwned;
    /// <summary>
    /// Grid origin taken from the template's anchored position; every cell is offset from it.
    /// </summary>
    private Vector2 headRefPoint;
    private string compatiblePrice;
    /// <summary>
    /// True while the shop view is shown; switches which selection field, filter and layout the
    /// other methods use.
    /// </summary>
    private bool showingAllHeads;

	// Use this for initialization
	void Awake () {
        spendSkullsButton.SetActive(false);
        spendSkullsPlaceholder.SetActive(false);
        getMoreHeadsButton.SetActive(false);
        divider.SetActive(false);
        bottomInfoPanel.gameObject.SetActive(false);
        // Read here, before ShowAllHeads animates the panel, so the stored value is its resting
        // place.
        bottomPanelPosition = bottomInfoPanel.anchoredPosition;
        skullAttractAnimator.enabled = false;
    }

    public SkinnedMeshRenderer bodyModel;
    public int currentActiveHead = 0;

    public PrizeOverlayScript prizeOverlay;
    public HeadCollection headCollectionAsset;
    public Animator skullAttractAnimator;

    private void CreateHeads()
    {
        // Items are instantiated from the template, with head 0 always owned and the rest read
        // from save data. The template's position is kept as the grid origin before the template
        // is destroyed. Items start hidden until ShowHeadList places them.
        headList = new HeadListItemScript[headCount];
        headsOwned = new bool[headCount];

        for (int i = 0; i < headCount; i++)
        {
            headList[i] = Instantiate(headTemplate).GetComponent<HeadListItemScript>();
            if (i > 0)
            {
                headsOwned[i] = GameSaveDataScript.sharedInstance().UnlockedItem(i);
            }
            else
            {
                headsOwned[i] = true;
            }
            // Passing false keeps the template's local layout values rather than its world
            // position, so anchoredPosition stays in scroll-content space.
            headList[i].transform.SetParent(scrollContent.transform, false);
            headList[i].headNumber = i;
            headList[i].headMenu = this;
            headList[i].gameObject.SetActive(false);
        }
        getMoreHeadsButton.GetComponent<HeadListItemScript>().headMenu = this;

        // Must be read before the Destroy below removes the template.
        headRefPoint = headTemplate.GetComponent<RectTransform>().anchoredPosition;
        Destroy(headTemplate);
        headTemplate = null;

        createdHeads = true;
    }

    /// <summary>
    /// Ensures the items and ownership array exist, then hands the prize overlay the indices of
    /// every unowned head.
    /// </summary>
    public void ShowPrizeScreen()
    {
        if(!createdHeads)
        {
            CreateHeads();
        }
        ReloadHeadList();
        prizeOverlay.availableHeads.Clear();
        for(int i=0; i<headCount; i++)
        {
            if(!headsOwned[i])
            {
                prizeOverlay.availableHeads.Add(i);
            }
        }
        prizeOverlay.ShowMenu(gameObject.activeInHierarchy);
    }
    /// <summary>
    /// Needs headsOwned from CreateHeads, so every caller ensures it has run first.
    /// </summary>
    public void ReloadHeadList()
    {
        for (int i = 0; i < headCount; i++)
        {
            if (i > 0)
            {
                headsOwned[i] = GameSaveDataScript.sharedInstance().UnlockedItem(i);
            }
            else
            {
                headsOwned[i] = true;
            }
        }
    }
    public void RefreshList()
    {
        ShowHeadList(showingAllHeads);
    }
    public string getHeadName(int headNumber)
    {
        // Bounds-checked against the collection asset rather than headCount.
        if (headCollectionAsset.headList.Count > headNumber && headNumber >= 0)
            return headCollectionAsset.headList[headNumber].name;
        return "Missing name";
    }
    public void ShowMenu()
    {
        UnityEngine.UI.Image blackScreen = GetComponent<UnityEngine.UI.Image>();
        // Alpha starts at 0 so the FadeIn coroutine can fade the backdrop in.
        blackScreen.canvasRenderer.SetAlpha(0);
        gameObject.SetActive(true);

        // Pausing means timed waits in this menu use real time (WaitForSecondsRealtime).
        Time.timeScale = 0;

        StartCoroutine(GameModeMenuScript.FadeIn(blackScreen, 3f, 0.8f));
        GameModeMenuScript.MoveRectTransform(topCaption, 0f, -150f, 0.3f);
        GameModeMenuScript.MoveRectTransform(backButton, 150f, 0f, 0.3f);
        GameModeMenuScript.MoveRectTransform(cartButton, -150f, 0f, 0.3f);


        if (!createdHeads)
        {
            CreateHeads();
        }
        // Unlocks may have come from the cloud while the menu was closed.
        ReloadHeadList();

        ShowHeadList(false);

        if(!RDUnityUberPlugin.canBuyIAP())
        {
            cartButton.SetActive(false);
        }
    }

    private void ShowHeadList(bool showAll)
    {
        // Cells are 146 units tall, and xScale spreads the columns over the width minus 30. For
        // example, a 600-wide content gives (int)(600/146) = 4 columns and xScale = (int)(570/4) =
        // 142, so item 5 lands at column 1, row 1, offset (142, -146).
        int cellsPerRow = (int)(scrollContent.rect.width / 146f);
        float xScale = (int)((scrollContent.rect.width - 30) / cellsPerRow);
        int currentItem = 0;

        selection.SetActive(false);
        selectionLabel.SetActive(false);
        selectionLabelText.gameObject.SetActive(false);

        showingAllHeads = showAll;

        //fill table
        for (int i = 0; i < headCount; i++)
        {
            // The shop shows only unowned heads; the normal view shows only owned ones.
            if ((showAll && !headsOwned[i]) || (!showAll && headsOwned[i]))
            {
                RectTransform rect = headList[i].GetComponent<RectTransform>();
                Vector2 addPoint = new Vector2((currentItem % cellsPerRow) * xScale, -(currentItem / cellsPerRow) * 146);
                rect.anchoredPosition = headRefPoint + addPoint;

                headList[i].headImage.sprite = headCollectionAsset.headList[i].previewImage;

                headList[i].gameObject.SetActive(true);
                
                // Incremented before the slide so the first item's delay is 0.1 + 0.025 and each
                // later item starts 0.025 later.
                ++currentItem;

                GameModeMenuScript.MoveRectTransform(headList[i].gameObject, 600f, 0f, 0.1f + currentItem * 0.025f);

                // The highlighted item is the shop pick in shop mode or the equipped head
                // otherwise. In shop mode its info panel is filled too.
                if( (showAll && i == selectedHead) || (!showAll && i == currentActiveHead))
                {
                    selectHead(headList[i].gameObject);

                    selection.GetComponent<RectTransform>().anchoredPosition = headRefPoint + addPoint;
                    selectionLabel.GetComponent<RectTransform>().anchoredPosition = headRefPoint + addPoint;

                    GameModeMenuScript.MoveRectTransform(selection, 600f, 0f, 0.1f + currentItem * 0.025f);
                    GameModeMenuScript.MoveRectTransform(selectionLabel, 600f, 0f, 0.1f + currentItem * 0.025f);

                    if (showAll)
                        showHeadInfo(i);
                }
                else
                {
                    headList[i].animator.Play("headItemDefaultState");
                }
            }
            else
            {
                headList[i].gameObject.SetActive(false);
            }
        }

        // Runs only in the normal view while some head is unowned. The "get more" button takes the
        // next grid cell, the divider goes 100 below it and the skull button or placeholder
        // another 100 below that.
        if (currentItem < headCount && !showingAllHeads)
        {
            RectTransform rect = getMoreHeadsButton.GetComponent<RectTransform>();
            Vector2 addPoint = new Vector2((currentItem % cellsPerRow) * xScale, -(currentItem / cellsPerRow) * 146);
            rect.anchoredPosition = headRefPoint + addPoint;


            if (RDUnityUberPlugin.canBuyIAP())
            {
                getMoreHeadsButton.SetActive(true);
                GameModeMenuScript.MoveRectTransform(getMoreHeadsButton, 600f, 0f, 0.3f);
            }

            rect = divider.GetComponent<RectTransform>();

            addPoint += headRefPoint;
            // The divider keeps its own x; only its y follows the grid.
            addPoint.x = rect.anchoredPosition.x;
            addPoint.y -= 100;
            rect.anchoredPosition = addPoint;

            // A balance of 100 or more shows the spend button; below that the placeholder takes
            // its spot.
            if (GameSaveDataScript.sharedInstance().SkullBalance >= 100)
            {
                rect = spendSkullsButton.GetComponent<RectTransform>();
            }
            else
            {
                rect = spendSkullsPlaceholder.GetComponent<RectTransform>();
            }

            addPoint.x = rect.anchoredPosition.x;
            addPoint.y -= 100;
            rect.anchoredPosition = addPoint;

            divider.SetActive(true);

            if (GameSaveDataScript.sharedInstance().SkullBalance >= 100)
            {
                spendSkullsButton.SetActive(true);
                spendSkullsPlaceholder.SetActive(false);
                skullAttractAnimator.enabled = true;
                GameModeMenuScript.MoveRectTransform(spendSkullsButton, 600f, 0f, 0.4f);
            }
            else
            {
                spendSkullsButton.SetActive(false);
                spendSkullsPlaceholder.SetActive(true);
                skullAttractAnimator.enabled = false;
                GameModeMenuScript.MoveRectTransform(spendSkullsPlaceholder, 600f, 0f, 0.4f);
            }

            GameModeMenuScript.MoveRectTransform(divider, 600f, 0f, 0.33f);
        }
        else
        {
            spendSkullsButton.SetActive(false);
            spendSkullsPlaceholder.SetActive(false);
            skullAttractAnimator.enabled = false;
            divider.SetActive(false);
            getMoreHeadsButton.SetActive(false);

            // The shop view always takes this branch, so the price is ready before showHeadInfo
            // displays it. Any character the caption font lacks becomes a space, keeping the
            // string's length.
            compatiblePrice = string.Empty;
            if (RDUnityUberPlugin.canBuyIAP())
            {
                string priceString = RDUnityUberPlugin.GetIAPPrice("com.alsatix.zombiethrow.head1");

                for(int i=0; i<priceString.Length; ++i)
                {
                    if (headPriceCaption.font.HasCharacter(priceString[i]))
                    {
                        compatiblePrice += priceString[i];
                    }
                    else
                    {
                        compatiblePrice += " ";
                    }
                }
            }
        }

        // Moving the label to the end of the sibling list draws it above the head items.
        selectionLabel.transform.SetAsLastSibling();     

        // Content height is the next free row's y minus 190, minus 160 more when the extra buttons
        // show, minus 100. For example, 8 items in 4 columns give -292 - 190 = -482, then -642
        // with buttons and -742, so the height is 742.
        Vector2 addPoint2 = new Vector2((currentItem % cellsPerRow) * xScale, -(currentItem / cellsPerRow) * 146 - 190);

        if (currentItem < headCount && !showingAllHeads)
        {
            addPoint2.y -= 160;
        }
        addPoint2.y -= 100f;

        scrollContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -addPoint2.y);
        // Scrolls back to the top after a relayout.
        scrollContent.anchoredPosition = Vector3.zero;

        // Coroutines cannot start on an inactive object, so the check is skipped when the menu is
        // hidden.
        if (gameObject.activeInHierarchy)
            StartCoroutine(CheckForQuickPress());

        
    }

    private void Update()
    {
        // Escape only acts while the game is paused and the prize overlay is closed.
        if (Input.GetKeyUp(KeyCode.Escape) && Time.timeScale == 0 && !prizeOverlay.gameObject.activeInHierarchy)
        {
            BackToGame();

        }
    }

    public void BackToGame()
    {
        // The cart button is hidden only in shop mode, or always when IAP is unavailable, so
        // either case means the owned list is showing.
        if (cartButton.activeInHierarchy || !RDUnityUberPlugin.canBuyIAP()) //then we're not in the shop screen
        {
            MainMenuScript.wasPaused();
            Time.timeScale = 1;
            gameObject.SetActive(false);
        }
        else //we're in the shop, so go back to the main head select screen.
        {
            //we've re-enabled the cart button, now put all positions back to proper start pos
            cartButton.SetActive(true);
            topCaptionLabel.SetText("ZOMBIES");
            ShowHeadList(false);
            bottomInfoPanel.gameObject.SetActive(false);
            // Undoes the shrink that ShrinkScrollView applied when the shop opened.
            scrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, restoreScrollSize);
        }
        clickSound.Play(clickAudioSource);
    }

    public void ShowAllHeadsClick()
    {
        ShowAllHeads();
        clickSound.Play(clickAudioSource);
    }

    /// <summary>
    /// Clears the shop pick and swaps the caption and info panel to shop mode. The scroll view's
    /// shrink is deferred to ShrinkScrollView.
    /// </summary>
    public void ShowAllHeads()
    {
        selectedHead = -1;
        cartButton.SetActive(false);
        topCaptionLabel.SetText("HEAD SHOP");
        bottomInfoPanel.gameObject.SetActive(true);
        bottomInfoPanel.anchoredPosition = bottomPanelPosition;

        // Both sizes are taken from the current, unshrunk height before the coroutine shrinks it.
        smallerScrollSize = scrollView.sizeDelta.y - bottomInfoPanel.sizeDelta.y;
        restoreScrollSize = scrollView.sizeDelta.y;

        buyButton.SetActive(false); //until we select a head.

        headNameCaption.SetText("Pick a Zombie Head!");
        headDescriptionCaption.SetText("Get additional zombie heads via in-app purchase.");
        headPriceCaption.gameObject.SetActive(false);
        GameModeMenuScript.MoveRectTransform(bottomInfoPanel.gameObject, 0f, 300f, 0.4f);
        ShowHeadList(true);

        StartCoroutine(ShrinkScrollView());
    }

    private IEnumerator ShrinkScrollView()
    {
        // Real-time wait because the time scale is 0 while the menu is open. The shrink is skipped
        // if the user left the shop meanwhile.
        yield return new WaitForSecondsRealtime(0.5f);

        if (showingAllHeads)
            scrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, smallerScrollSize);
    }

    private void showHeadInfo(int i)
    {
        if (headCollectionAsset.headList.Count > i && i>=0)
            headNameCaption.SetText(headCollectionAsset.headList[i].name);
        else
            headNameCaption.SetText("Missing name");

        if(headCollectionAsset.headList.Count > i && i >= 0)
            headDescriptionCaption.SetText(headCollectionAsset.headList[i].description);
        else
            headDescriptionCaption.SetText("Missing Description");
       
        if(headCollectionAsset.headList.Count > i && i >= 0)
        {
            // Buy is offered only for an unowned head with a non-empty purchase id.
            buyButton.SetActive(!headsOwned[i] && (headCollectionAsset.headList[i].iap != null && headCollectionAsset.headList[i].iap != string.Empty) );
            headPriceCaption.gameObject.SetActive(true);
            headPriceCaption.SetText(compatiblePrice);
        }
        else
        {
            buyButton.SetActive(false);
            headPriceCaption.gameObject.SetActive(false);
        }

        
    }

    /// <summary>
    /// Shop clicks only move the shop pick and show its info. Normal-view clicks change the
    /// equipped head through selectHead. Re-clicking the current item does nothing.
    /// </summary>
    public void ClickedHead(int headNumber)
    {
        if (headNumber >= 0 && headNumber < headCount)
        {
            if (showingAllHeads)
            {
                if (headNumber != selectedHead)
                {
                    showHeadInfo(headNumber);
                    if (selectedHead > -1)
                    {
                        headList[selectedHead].animator.Play("headItemDefaultState");
                    }

                    selectedHead = headNumber;
                    selectHead(headList[selectedHead].gameObject);
                    clickSound.Play(clickAudioSource);
                }
            }
            else
            {
                if (headNumber != currentActiveHead)
                {
                    if (currentActiveHead > -1)
                    {
                        headList[currentActiveHead].animator.Play("headItemDefaultState");
                    }

                    currentActiveHead = headNumber;
                    selectHead(headList[currentActiveHead].gameObject);
                    clickSound.Play(clickAudioSource);
                }
            }
        }
    }

    public void SetHead(int headNumber)
    {
        currentActiveHead = headNumber;
        // The shared mesh is cloned, and the copy is handed to the object pool with the head's
        // texture and flags.
        Mesh clonedMesh = Instantiate(headCollectionAsset.headList[headNumber].headMesh.sharedMesh);

        ObjectPoolManager.UpdateHeadModels(headNumber, clonedMesh, headCollectionAsset.headList[headNumber].headTexture, headCollectionAsset.headList[headNumber].male, headCollectionAsset.headList[headNumber].human);

        bodyModel.sharedMaterial = headCollectionAsset.headList[headNumber].headTexture;

    }

    public void SetActiveHead(int headNumber)
    {
        // Skips the mesh clone and save write when the save data already has this head selected.
        if(headNumber != GameSaveDataScript.sharedInstance().SelectedHead)
        {
            SetHead(headNumber);
            GameSaveDataScript.sharedInstance().SelectedHead = headNumber;
        }
    }

    /// <summary>
    /// Waits one real second for the slide-in animations. If the highlight is then not on the
    /// selected item's position (as when a click lands mid-animation), the highlight and label are
    /// moved onto it.
    /// </summary>
    private IEnumerator CheckForQuickPress()
    {
        yield return new WaitForSecondsRealtime(1f);

        if (showingAllHeads)
        {
            if (selectedHead > -1 && headList[selectedHead].GetComponent<RectTransform>().anchoredPosition != (selection.transform as RectTransform).anchoredPosition)
            {
                (selection.transform as RectTransform).anchoredPosition = headList[selectedHead].GetComponent<RectTransform>().anchoredPosition;
                (selectionLabel.transform as RectTransform).anchoredPosition = headList[selectedHead].GetComponent<RectTransform>().anchoredPosition;                
            }
        }
        else
        {
            if (currentActiveHead > -1 && headList[currentActiveHead].GetComponent<RectTransform>().anchoredPosition != (selection.transform as RectTransform).anchoredPosition)
            {
                (selection.transform as RectTransform).anchoredPosition = headList[currentActiveHead].GetComponent<RectTransform>().anchoredPosition;
                (selectionLabel.transform as RectTransform).anchoredPosition = headList[currentActiveHead].GetComponent<RectTransform>().anchoredPosition;
            }
        }
    }

    private void selectHead(GameObject head)
    {
        head.GetComponent<HeadListItemScript>().animator.Play("HeadItemAnimation");
        int headNumber = head.GetComponent<HeadListItemScript>().headNumber;

        selection.SetActive(true);
        // The name label is shown only in the normal view.
        if (!showingAllHeads)
        {
            selectionLabel.SetActive(true);
            selectionLabelText.gameObject.SetActive(true);
            if (headCollectionAsset.headList.Count > headNumber && headNumber >= 0)
                selectionLabelText.SetText(headCollectionAsset.headList[headNumber].name);
            else
                selectionLabelText.SetText("Missing name");
        }
        
        selection.GetComponent<RectTransform>().anchoredPosition = head.GetComponent<RectTransform>().anchoredPosition;
        selectionLabel.GetComponent<RectTransform>().anchoredPosition = head.GetComponent<RectTransform>().anchoredPosition;

        // In the normal view, highlighting a head also equips it.
        if(!showingAllHeads)
            SetActiveHead(headNumber);
    }

    /// <summary>
    /// Out-of-range indices are ignored. Otherwise the local array and save data are updated and
    /// then persisted.
    /// </summary>
    public void UnlockHead(int head)
    {
        if (head < headCount && head >= 0)
        {
            headsOwned[head] = true;
            GameSaveDataScript.sharedInstance().UnlockItem(head);
            RDUnityUberPlugin.SaveEverything();
        }
    }

    public GameObject iapProgress;
    public AudioSource clickAudioSource;
    public AudioEvent clickSound;

    public void PrizeSpinClick()
    {
        ShowPrizeScreen();
        clickSound.Play(clickAudioSource);
    }

    public void BuySelected()
    {
        if (selectedHead != -1)
        {
            if (headCollectionAsset.headList[selectedHead].iap != null && headCollectionAsset.headList[selectedHead].iap != string.Empty)
            {
                // The buy button stays hidden and the progress indicator stays up until
                // IAPProcessEnd runs.
                buyButton.SetActive(false);
                iapProgress.SetActive(true);
                RDUnityUberPlugin.IAPPurchase(headCollectionAsset.headList[selectedHead].iap);

                Debug.Log("Buy selected head");
                clickSound.Play(clickAudioSource);
            }
        }
        else
        {
            Debug.Log("No head selected");
        }
    }

    public void UnlocksChangedInCloud()
    {
        ReloadHeadList();
        int newHeadNumber = -1;

        // Acts when in the shop with a head picked, the buy button hidden (a purchase was under
        // way) and that head now owned. The head is then equipped, and BackToGame steps back. Any
        // other case just relayouts the list.
        if (showingAllHeads && selectedHead != -1 && !buyButton.activeInHierarchy && !cartButton.activeInHierarchy && headsOwned[selectedHead])
        {
            newHeadNumber = selectedHead;
        }

        if (newHeadNumber > -1)
        {
            //set selected head to buyable head.
            SetActiveHead(newHeadNumber);
            //return to game
            BackToGame();
        }
        else
        {
            RefreshList();
        }
                
    }

    public void IAPProcessEnd()
    {
        // The buy button returns only if a shop pick still exists.
        if(selectedHead != -1)
            buyButton.SetActive(true);
        iapProgress.SetActive(false);

    }
}
