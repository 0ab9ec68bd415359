/*
 * Drives the menu scene where the player picks a casino and then a slot. Two flags gate those
 * picks, Animator clips handle each popup's transitions, and the chosen level scene is loaded from
 * here. Awake registers the static instance, adjusts the canvas for narrow screens, syncs the
 * coin, level, sound and music displays, and restores achievement tooltips from PlayerPrefs keys.
 * Most popups share one pattern: a Show method activates the holder and plays an opening clip on
 * its first child; a Hide coroutine plays the closing clip, waits about its length, then
 * deactivates the holder. A closing flag, checked by Update, stops the Escape key from restarting
 * a close already in progress. Experience gains animate the progress bar and can lead to a
 * level-up popup, bet and scatter notices, and at some levels a new-casino popup that must be
 * dismissed before the level-up holder closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectManager : MonoBehaviour
{
    public Text coinsNumberText;
    public Text playerLevelText;

    /// <summary>
    /// These gate slot picks and casino picks. Awake sets both true, a transition clears them while
    /// its animation runs, and the coroutine that ends the transition sets them back. Update also
    /// needs both true before Escape reaches the exit check.
    /// </summary>
    public bool canSelectLevel;
    public bool canSelectCasino;

    public Image experienceProgressBar;

    public GameObject fourThreeAdditionalsHolder;

    /// <summary>
    /// Static handle assigned in Awake; if several instances wake, the last one assigned is the one
    /// kept.
    /// </summary>
    public static LevelSelectManager levelSelectManager;

    public GameObject loadingHolder;

    public GameObject slotsSelectMenu;
    public GameObject casinoSelectMenu;

    bool shouldShowLevelUp;
    public GameObject levelUpHolder;
    public Text levelUnlockLevelNumberText;
    bool levelUpOpen;
    /// <summary>
    /// levelUpClosing and newCasinoClosing stay true from the start of a hide coroutine until it
    /// finishes, so Update does not start a second hide on Escape.
    /// </summary>
    bool levelUpClosing;
    bool newCasinoClosing;
    public GameObject notAppropriateLevelPopup;

    bool settingsMenuOpen;
    public Animator settingsMenuAnimator;

    [HideInInspector] public GameObject lastClickedAchievementTooltip;
    public GameObject achievementsPopup;
    bool achievementsPopupClosing;
    /// <summary>
    /// Each tooltip's array position is the same index appended to its PlayerPrefs key, so
    /// WinAchievement0 belongs to winAchievements[0].
    /// </summary>
    public Tooltip[] winAchievements;
    public Tooltip[] casinoVisitorsAchievements;
    public Tooltip[] moneyInPocketAchievements;
    public Tooltip[] cardsInRowGuessedAchievements;
    public Tooltip[] specialAchievements;

    public Animator downloadingAnimator;
    public Image downloadProgressBar;

    public GameObject luckySpinGame;
    public AchievementUnlocked achievementUnlockedHolder;

    public GameObject vipMemberPopup;
    public GameObject vipMemberButton;

    public GameObject newCasinoUnlockedHolder;

    public GameObject watchVideoPopup;
    public GameObject videoNotAvailablePopup;
    bool watchVideoClosing;
    bool videoNotAvailableClosing;
    public Animator watchVideoRewardAnimator;
    public Animator coinsTextAnimator;

    public Image musicButtonOffImage;
    public Image soundButtonOffImage;

    public GameObject newScatterHolder;
    public GameObject newBetHolder;

    public GameObject noInternetConnectionPopup;

    public GameObject interstitialAnimationHolder;

    public Transform padlocksHolder;

    public GameObject settingsMenuHolder;

    public GameObject levelUnlockedSpritesNumberHolder;
    /// <summary>
    /// Digit prefabs are indexed by digit value, so SetUnlockedLevelNumber needs entries 0 through
    /// 9.
    /// </summary>
    public GameObject[] numberSprites;

    void Awake()
    {
        // Assigned before the later steps so that anything reaching this object through the static
        // field during them finds this instance.
        levelSelectManager = this;

        canSelectLevel = true;
        canSelectCasino = true;

        // Aspect is width over height. A 4:3 screen gives 1.33 and takes this branch; a 16:9
        // screen gives 1.78 and does not. A matchWidthOrHeight of 0.2 weights the CanvasScaler
        // mostly toward width, and the extra holder is shown for the narrower layout.
        if(Camera.main.aspect < 1.7f)
        {
            GameObject.Find("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0.2f;
            fourThreeAdditionalsHolder.SetActive(true);
        }

        SoundManager.Instance.Play_SlotSelectMusic();

        if(GlobalVariables.isVIP)
        {
            vipMemberButton.SetActive(false);
        }

        // The coin text takes a ready string so callers choose its format; here it is the plain
        // integer from CoinsManager.
        RefreshCoinsText(CoinsManager.coins.ToString());
        RefreshPlayerLevelText();

        // After a level scene, this scene's own loading cover plays out. Otherwise a separate
        // object named LoadingCanvas is faded and destroyed.
        if(GlobalVariables.returningFromLevelScene)
        {
            StartCoroutine("HideLoadingCoroutine");
        } else
        {
            StartCoroutine("HideSplashLoading");
        }

        // musicOn and soundOn use 0 for off, so each off overlay is enabled exactly when its value
        // is 0.
        if(SoundManager.musicOn == 0)
        {
            musicButtonOffImage.enabled = true;
        } else
        {
            musicButtonOffImage.enabled = false;
        }

        if(SoundManager.soundOn == 0)
        {
            soundButtonOffImage.enabled = true;
        } else
        {
            soundButtonOffImage.enabled = false;
        }

        SetAchievementsAtTheBegining();
    }

    IEnumerator HideSplashLoading()
    {
        // Plays the Hide clip from its start and allows one second for it before destroying the
        // whole canvas. The object is looked up by name twice, so it must keep the name
        // LoadingCanvas.
        GameObject.Find("LoadingCanvas").transform.GetChild(0).GetComponent<Animator>().Play("Hide", 0, 0);
        yield return new WaitForSeconds(1f);

        Destroy(GameObject.Find("LoadingCanvas"));
    }

    IEnumerator HideLoadingCoroutine()
    {
        loadingHolder.SetActive(true);
        // Casino picks are blocked for the 1.1 seconds given to the HideLoading clip, then
        // re-enabled; canSelectLevel is not touched here.
        canSelectCasino = false;
        loadingHolder.transform.GetChild(0).GetComponent<Animator>().Play("HideLoading", 0, 0);
        yield return new WaitForSeconds(1.1f);

        loadingHolder.SetActive(false);
        canSelectCasino = true;
    }

    public void RefreshCoinsText(string coins)
    {
        coinsNumberText.text = coins;
    }

    public void RefreshPlayerLevelText()
    {
        playerLevelText.text = PlayerLevelingManager.playerLevel.ToString();

        // The fill is the share of the current level's experience span already earned. Example:
        // previous threshold 100, next 300 and experience 150 give 50 / 200 = 0.25. The float
        // casts avoid integer division, which would give 0 for any partial level.
        int currentLevelExperience = PlayerLevelingManager.nextLevelExperienceRequired - PlayerLevelingManager.previousLevelExperienceRequired;
        int currentLevelExperienceCollected = PlayerLevelingManager.playerExperience - PlayerLevelingManager.previousLevelExperienceRequired;
        float currentProgressBarValue = ((float)currentLevelExperienceCollected) / ((float)currentLevelExperience);
        experienceProgressBar.fillAmount = currentProgressBarValue;
    }

    public IEnumerator ShowPlusCoinsAnimation()
    {
        yield return null;
    }

    public void ShowCurrentLevelNativeAd()
    {
    }

    public void SelectLevel(int slotIndex)
    {
        if(canSelectLevel)
        {
            GlobalVariables.selectedSlotIndex = slotIndex;
            GlobalVariables.selectedCasinoIndex = slotIndex;

            // Cleared so repeated taps are ignored while the download check and scene load
            // proceed; this method never sets it back.
            canSelectLevel = false;

            SoundManager.Instance.Play_SlotSelectedClick();

            AssetBundleManager.Instance.AssetBundleDownloadSceneCheck();
        }
    }

    public IEnumerator LevelSelectedCoroutine()
    {
        SoundManager.Instance.Stop_SlotSelectMusic();

        loadingHolder.SetActive(true);

        // The ShowLoading clip gets half a second to cover the screen before loading starts.
        loadingHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowLoading", 0, 0);
        yield return new WaitForSeconds(0.5f);

        // Scene names are one-based: selectedSlotIndex 0 loads Level1 and 4 loads Level5.
        // Activation is held back so the scene loads behind the cover, then allowed after a fixed
        // two-second wait. The switch therefore happens no sooner than 2.5 seconds after the
        // coroutine starts, and later if loading takes longer.
        AsyncOperation ao = SceneManager.LoadSceneAsync("Level" + (GlobalVariables.selectedSlotIndex + 1).ToString());
        ao.allowSceneActivation = false;

        yield return new WaitForSeconds(2f);


        ao.allowSceneActivation = true;
    }

    public void SelectCasino(int casinoIndex)
    {
        if(canSelectCasino)
        {
            // Both menus play their CasinoSelected clip, and both flags are cleared so no other
            // pick or Escape action starts during the transition.
            casinoSelectMenu.GetComponent<Animator>().Play("CasinoSelected", 0, 0);
            canSelectCasino = false;
            canSelectLevel = false;

            GlobalVariables.selectedCasinoIndex = casinoIndex;
            slotsSelectMenu.GetComponent<Animator>().Play("CasinoSelected", 0, 0);

            // Clamps the saved line count to the new casino's maximum. With 25 saved and
            // casinoLines[casinoIndex] = 20, the value becomes 20. A smaller or missing value is
            // left alone, since GetInt returns 0 for a missing key.
            if(PlayerPrefs.GetInt("LinesPlaying") > GlobalVariables.globalVariables.configSO.casinoLines[casinoIndex])
            {
                PlayerPrefs.SetInt("LinesPlaying", GlobalVariables.globalVariables.configSO.casinoLines[casinoIndex]);
                PlayerPrefs.Save();
            }

            // Started by name so BackToCasinoSelect can stop it with StopCoroutine(string), which
            // only matches coroutines that were started by name.
            StartCoroutine("CasinoSelectedCoroutine");
        }
    }

    IEnumerator CasinoSelectedCoroutine()
    {
        // Slot picks reopen after 1.1 seconds. Casino picks and the casino menu's deactivation
        // wait one more second, 2.1 seconds in all.
        yield return new WaitForSeconds(1.1f);
        canSelectLevel = true;

        yield return new WaitForSeconds(1f);
        canSelectCasino = true;
        casinoSelectMenu.SetActive(false);
    }

    public void BackToCasinoSelect()
    {
        // Stopping the pending coroutine keeps it from deactivating the casino menu or reopening
        // the flags after the menu has been shown again here.
        StopCoroutine("CasinoSelectedCoroutine");

        canSelectLevel = false;
        canSelectCasino = false;

        // Reactivated before the clips are played, since the Animator on an inactive object does
        // not play.
        casinoSelectMenu.SetActive(true);

        casinoSelectMenu.GetComponent<Animator>().Play("BackFromSlotSelect", 0, 0);
        slotsSelectMenu.GetComponent<Animator>().Play("Back", 0, 0);

        StartCoroutine("BackFromSlotsSelectCoroutine");
    }

    IEnumerator BackFromSlotsSelectCoroutine()
    {
        // The IsInterstitialAvailable check runs as the back transition starts; both flags come
        // back only after the 1.1-second wait.
        ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.backInterstitial);

        yield return new WaitForSeconds(1.1f);
        canSelectCasino = true;
        canSelectLevel = true;
    }

    public void AddExp(int amount)
    {
        StartCoroutine(AddExpCoroutine(amount));
    }

    IEnumerator AddExpCoroutine(int amount)
    {
        // Both fills are measured against the current level's span before experience is added.
        // currentProgressBarValue is where the bar stands now; incProgressBarValue is where it
        // ends if no level is crossed, and it may exceed 1. Example: span 200, 150 collected and
        // amount 100 give 0.75 and 1.25.
        int currentLevelExperience = PlayerLevelingManager.nextLevelExperienceRequired - PlayerLevelingManager.previousLevelExperienceRequired;
        int currentLevelExperienceCollected = PlayerLevelingManager.playerExperience - PlayerLevelingManager.previousLevelExperienceRequired;
        float currentProgressBarValue = ((float)currentLevelExperienceCollected) / ((float)currentLevelExperience);
        float incProgressBarValue = ((float)(currentLevelExperienceCollected + amount)) / ((float)currentLevelExperience);

        // Experience is committed at once; the loop below only animates the bar toward the target.
        PlayerLevelingManager.playerLevelingManager.AddExperience(amount);

        // Each step adds 40 times Time.deltaTime, then waits 0.02 seconds. That deltaTime is the
        // length of the frame on which the coroutine resumed, not the 0.02-second wait. At 60
        // frames per second one step adds about 0.67 of the bar, so small gains finish in a single
        // step.
        while(currentProgressBarValue < incProgressBarValue)
        {
            currentProgressBarValue += 40f * Time.deltaTime;
            experienceProgressBar.fillAmount = currentProgressBarValue;
            yield return new WaitForSeconds(0.02f);

            // The level-up check sits inside the loop, so the level-up shows as the bar passes the
            // level boundary; the target is then the new level's fill.
            if(PlayerLevelingManager.playerLevelingManager.CheckForLevelUp())
            {
                PlayerLevelingManager.playerLevelingManager.LevelUp();

                RefreshPlayerLevelText();
                ShowLevelUp();

                // After a level-up, the fill restarts from the experience carried into the new
                // span, and incProgressBarValue is set equal to it. The loop condition then fails,
                // and the final assignment leaves the bar there. Example: a new span of 400 with
                // 50 carried over gives 0.125.
                currentLevelExperience = PlayerLevelingManager.nextLevelExperienceRequired - PlayerLevelingManager.previousLevelExperienceRequired;
                currentLevelExperienceCollected = PlayerLevelingManager.playerExperience - PlayerLevelingManager.previousLevelExperienceRequired;
                currentProgressBarValue = ((float)currentLevelExperienceCollected) / ((float)currentLevelExperience);
                incProgressBarValue = ((float)currentLevelExperienceCollected) / ((float)currentLevelExperience);
                experienceProgressBar.fillAmount = currentProgressBarValue;
            }
        }

        // Sets the exact target, since the stepped value can overshoot it; values above 1 show as
        // a full bar because Image clamps fillAmount to 0..1.
        experienceProgressBar.fillAmount = incProgressBarValue;
    }

    public void ShowLevelUp()
    {
        // Shows the popup with the new level number, starts the bet and scatter notices on a
        // 1.5-second delay, and runs the IsInterstitialAvailable check with the level-up key.
        levelUpOpen = true;

        levelUpHolder.SetActive(true);
        levelUnlockLevelNumberText.text = PlayerLevelingManager.playerLevel.ToString();

        levelUpHolder.transform.GetChild(0).GetComponent<Animator>().Play("LevelUnlockedArrive", 0, 0);

        StartCoroutine("ShowNewBetAndScatter");

        ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.levelUpInterstitial);
    }

    /// <summary>
    /// Waits for the level-up popup to arrive, then shows each notice only when the current level's
    /// entry brings something new: a scatterFactor above the previous level's, or an addMaxBet
    /// above zero.
    /// </summary>
    IEnumerator ShowNewBetAndScatter()
    {
        yield return new WaitForSeconds(1.5f);

        // Compares this level with the one before, so it needs playerLevel to be at least 2;
        // levelPrefs is zero-based, which makes playerLevel - 1 the current level's entry. Past the
        // table nothing new is shown.
        if(PlayerLevelingManager.playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 1].scatterFactor > GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 2].scatterFactor)
        {
            newScatterHolder.transform.GetChild(0).GetComponent<Text>().text = GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 1].scatterFactor.ToString();
            newScatterHolder.GetComponent<Animator>().Play("Show", 0, 0);
        }

        if(PlayerLevelingManager.playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 1].addMaxBet > 0)
        {
            newBetHolder.transform.GetChild(0).GetComponent<Text>().text = GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 1].addMaxBet.ToString();
            newBetHolder.GetComponent<Animator>().Play("Show", 0, 0);
        }
    }

    IEnumerator HideNewBetAndScatter()
    {
        yield return new WaitForSeconds(0.4f);

        // Repeats the show conditions exactly, so Hide plays only on holders that were shown; this
        // holds only if playerLevel has not changed between the two calls.
        if(PlayerLevelingManager.playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 1].scatterFactor > GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 2].scatterFactor)
        {
            newScatterHolder.GetComponent<Animator>().Play("Hide", 0, 0);
        }

        if(PlayerLevelingManager.playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[PlayerLevelingManager.playerLevel - 1].addMaxBet > 0)
        {
            newBetHolder.GetComponent<Animator>().Play("Hide", 0, 0);
        }

    }

    public void HideLevelUp()
    {
        StartCoroutine("HideLevelUpCoroutine");
    }

    IEnumerator HideLevelUpCoroutine()
    {
        // Stays true for the whole close. It is cleared here only when no new-casino popup
        // follows; otherwise HideNewCasinoUnlockedCoroutine clears it.
        levelUpClosing = true;

        levelUpHolder.transform.GetChild(0).GetComponent<Animator>().Play("LevelUnlockedDepart", 0, 0);
        // Runs alongside the departure clip; it waits 0.4 seconds before hiding the notices.
        StartCoroutine("HideNewBetAndScatter");
        yield return new WaitForSeconds(1.5f);

        bool shouldShowNewCasinoUnlocked = false;

        // Levels 11, 21, 31 and 41 each show a new casino. Level 11 passes casinoImages[0],
        // newSkinImages[0] and casinoVisitorsRewards[0] with casinoLines[1]. So the image, skin
        // and reward index is (level - 11) / 10, and the lines index is one higher. Every other
        // level falls to default.
        switch(PlayerLevelingManager.playerLevel)
        {
            case 11:
            newCasinoUnlockedHolder.SetActive(true);
            shouldShowNewCasinoUnlocked = true;

            newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
            newCasinoUnlockedHolder.GetComponent<NewCasinoUnlocked>()
                .SetNewCasinoUnlocked(GlobalVariables.globalVariables.configSO.casinoImages[0],
                GlobalVariables.globalVariables.configSO.newSkinImages[0],
                GlobalVariables.globalVariables.configSO.casinoLines[1].ToString(),
                GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[0].ToString());
            break;
            case 21:
            newCasinoUnlockedHolder.SetActive(true);
            shouldShowNewCasinoUnlocked = true;

            newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);

            newCasinoUnlockedHolder.GetComponent<NewCasinoUnlocked>()
                .SetNewCasinoUnlocked(GlobalVariables.globalVariables.configSO.casinoImages[1],
                GlobalVariables.globalVariables.configSO.newSkinImages[1],
                GlobalVariables.globalVariables.configSO.casinoLines[2].ToString(),
                GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[1].ToString());
            break;
            case 31:
            newCasinoUnlockedHolder.SetActive(true);
            shouldShowNewCasinoUnlocked = true;
            newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);

            newCasinoUnlockedHolder.GetComponent<NewCasinoUnlocked>()
                .SetNewCasinoUnlocked(GlobalVariables.globalVariables.configSO.casinoImages[2],
                GlobalVariables.globalVariables.configSO.newSkinImages[2],
                GlobalVariables.globalVariables.configSO.casinoLines[3].ToString(),
                GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[2].ToString());
            break;
            case 41:
            newCasinoUnlockedHolder.SetActive(true);
            shouldShowNewCasinoUnlocked = true;
            newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);

            newCasinoUnlockedHolder.GetComponent<NewCasinoUnlocked>()
                .SetNewCasinoUnlocked(GlobalVariables.globalVariables.configSO.casinoImages[3],
                GlobalVariables.globalVariables.configSO.newSkinImages[3],
                GlobalVariables.globalVariables.configSO.casinoLines[4].ToString(),
                GlobalVariables.globalVariables.configSO.casinoVisitorsRewards[3].ToString());
            break;
            default:
            shouldShowNewCasinoUnlocked = false;
            break;
        }

        // When a new-casino popup is showing, the level-up holder stays active behind it and
        // closes with it.
        if(!shouldShowNewCasinoUnlocked)
        {
            levelUpOpen = false;
            levelUpHolder.SetActive(false);
            levelUpClosing = false;
        }
    }

    public void HideNewCasinoUnlocked()
    {
        StartCoroutine("HideNewCasinoUnlockedCoroutine");
    }

    IEnumerator HideNewCasinoUnlockedCoroutine()
    {
        // Besides its own holder, this close clears levelUpOpen, deactivates the level-up holder
        // and resets levelUpClosing, finishing the close that HideLevelUpCoroutine left pending.
        newCasinoClosing = true;

        SoundManager.Instance.Play_ButtonClick();

        newCasinoUnlockedHolder.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(1.5f);
        levelUpOpen = false;
        levelUpHolder.SetActive(false);
        levelUpClosing = false;
        newCasinoUnlockedHolder.SetActive(false);
        newCasinoClosing = false;
    }

    public void ShowNotAppropriateLevelPopup(int levelRequired)
    {
        notAppropriateLevelPopup.SetActive(true);

        // The required level is written into a child found by path, so the popup must keep the
        // AnimationHolder/BackgroundHolder/RequiredLevelText hierarchy.
        notAppropriateLevelPopup.transform.Find("AnimationHolder/BackgroundHolder/RequiredLevelText").GetComponent<Text>().text = levelRequired.ToString();
        notAppropriateLevelPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void HideNotAppropriateLevelPopup()
    {
        StartCoroutine("HideNotAppropriateLevelPopupCoroutine");
    }

    IEnumerator HideNotAppropriateLevelPopupCoroutine()
    {
        SoundManager.Instance.Play_ButtonClick();

        notAppropriateLevelPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        // The popup is deactivated 0.54 seconds after HideMenu starts, which is the time allowed
        // for that clip.
        yield return new WaitForSeconds(0.54f);
        notAppropriateLevelPopup.SetActive(false);
    }

    public void ToggleSettingsMenu()
    {
        // The flag alone decides which clip plays and flips on each call. It starts false, so the
        // first call plays Open.
        if(settingsMenuOpen)
        {
            settingsMenuOpen = false;
            settingsMenuHolder.transform.GetChild(0).GetComponent<Animator>().Play("Close", 0, 0);
        } else
        {
            settingsMenuOpen = true;
            settingsMenuHolder.transform.GetChild(0).GetComponent<Animator>().Play("Open", 0, 0);
        }
    }

    public void ShowAchievementsPopup()
    {
        // Stops a close that is still waiting, so it cannot deactivate the popup that is being
        // reopened. Its flag is cleared here because that coroutine will no longer reach its own
        // reset.
        StopCoroutine("HideAchievementsPopupCoroutine");
        achievementsPopupClosing = false;

        achievementsPopup.SetActive(true);

        // Resets the scrolled content to a starting offset each time the popup opens; the offset
        // differs with VIP status.
        if(!GlobalVariables.isVIP)
        {
            achievementsPopup.transform.Find("AnimationHolder/BackgroundHolder/AchievementsMask/AchievementsHolder").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -930);
        } else
        {
            achievementsPopup.transform.Find("AnimationHolder/BackgroundHolder/AchievementsMask/AchievementsHolder").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1100);
        }

        // Returns the last clicked tooltip to its Idle clip so it reopens in that state.
        if(lastClickedAchievementTooltip != null)
        {
            lastClickedAchievementTooltip.transform.Find("AnimationHolder").GetComponent<Animator>().Play("Idle", 0, 0);
        }

        achievementsPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void HideAchievementsPopup()
    {
        StartCoroutine("HideAchievementsPopupCoroutine");
    }

    IEnumerator HideAchievementsPopupCoroutine()
    {
        achievementsPopupClosing = true;

        SoundManager.Instance.Play_ButtonClick();
        achievementsPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(1f);
        achievementsPopup.SetActive(false);

        achievementsPopupClosing = false;
    }

    public bool AchievementIsAlreadyUnlocked(int achievementType, int achievementIndex)
    {
        // The type selects the key prefix: 0 WinAchievement, 1 CasinoVisitorAchievement, 2
        // MoneyInPocketAchievement, 3 CardsInRowAchievement, 4 SpecialAchievement. The index is
        // appended, so type 2 with index 3 checks MoneyInPocketAchievement3. Only the key's
        // presence counts, not its value, and unknown types return false.
        switch(achievementType)
        {
            case 0:
            if(PlayerPrefs.HasKey("WinAchievement" + (achievementIndex).ToString()))
            {
                return true;
            } else
            {
                return false;
            }
            case 1:
            if(PlayerPrefs.HasKey("CasinoVisitorAchievement" + (achievementIndex).ToString()))
            {
                return true;
            } else
            {
                return false;
            }
            case 2:
            if(PlayerPrefs.HasKey("MoneyInPocketAchievement" + (achievementIndex).ToString()))
            {
                return true;
            } else
            {
                return false;
            }
            case 3:
            if(PlayerPrefs.HasKey("CardsInRowAchievement" + (achievementIndex).ToString()))
            {
                return true;
            }
            else
            {
                return false;
            }
            case 4:
            if(PlayerPrefs.HasKey("SpecialAchievement" + (achievementIndex).ToString()))
            {
                return true;
            } else
            {
                return false;
            }

            default:
            return false;
        }
    }

    public void UnlockAchievement(int achievementType, int achievementIndex)
    {
        // Writes the same key that AchievementIsAlreadyUnlocked and SetAchievementsAtTheBegining
        // test, then updates the tooltip at that index, which must lie within the matching array.
        // Unknown types change nothing.
        switch(achievementType)
        {
            case 0:
            PlayerPrefs.SetInt("WinAchievement" + (achievementIndex).ToString(), 1);
            winAchievements[(achievementIndex)].UnlockAchievement();
            break;
            case 1:
            PlayerPrefs.SetInt("CasinoVisitorAchievement" + (achievementIndex).ToString(), 1);
            casinoVisitorsAchievements[(achievementIndex)].UnlockAchievement();
            break;
            case 2:
            PlayerPrefs.SetInt("MoneyInPocketAchievement" + (achievementIndex).ToString(), 1);
            moneyInPocketAchievements[(achievementIndex)].UnlockAchievement();
            break;
            case 3:
            PlayerPrefs.SetInt("CardsInRowAchievement" + (achievementIndex).ToString(), 1);
            cardsInRowGuessedAchievements[(achievementIndex)].UnlockAchievement();
            break;
            case 4:
            PlayerPrefs.SetInt("SpecialAchievement" + (achievementIndex).ToString(), 1);
            specialAchievements[(achievementIndex)].UnlockAchievement();
            break;

            default:

            break;
        }
    }

    public void SetAchievementsAtTheBegining()
    {
        // Walks each array and unlocks tooltips whose key exists; saved keys with indices past an
        // array's length are never checked.
        for(int i = 0; i < winAchievements.Length; i++)
        {
            if(PlayerPrefs.HasKey("WinAchievement" + i.ToString()))
            {
                winAchievements[i].UnlockAchievement();
            }
        }

        for(int i = 0; i < casinoVisitorsAchievements.Length; i++)
        {
            if(PlayerPrefs.HasKey("CasinoVisitorAchievement" + i.ToString()))
            {
                casinoVisitorsAchievements[i].UnlockAchievement();
            }
        }

        for(int i = 0; i < moneyInPocketAchievements.Length; i++)
        {
            if(PlayerPrefs.HasKey("MoneyInPocketAchievement" + i.ToString()))
            {
                moneyInPocketAchievements[i].UnlockAchievement();
            }
        }

        for(int i = 0; i < cardsInRowGuessedAchievements.Length; i++)
        {
            if(PlayerPrefs.HasKey("CardsInRowAchievement" + i.ToString()))
            {
                cardsInRowGuessedAchievements[i].UnlockAchievement();
            }
        }

        // Special achievements are restored only for VIP players. Otherwise the parent of the
        // first special tooltip is hidden, which requires the array to hold at least one entry.
        if(GlobalVariables.isVIP)
        {
            for(int i = 0; i < specialAchievements.Length; i++)
            {
                if(PlayerPrefs.HasKey("SpecialAchievement" + i.ToString()))
                {
                    specialAchievements[i].UnlockAchievement();
                }
            }
        } else
        {
            specialAchievements[0].transform.parent.gameObject.SetActive(false);
        }
    }

    public void ShowDownloading()
    {
        downloadingAnimator.Play("Downloading", 0, 0);
    }

    public void ShowLuckySpinGame()
    {
        luckySpinGame.SetActive(true);
        luckySpinGame.GetComponent<LuckySpinGame>().StartGame();

        luckySpinGame.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void CloseLuckySpinGame()
    {
        StartCoroutine("CloseLuckySpinCoroutine");
    }

    IEnumerator CloseLuckySpinCoroutine()
    {
        // Allows one second for the HideMenu clip before deactivating; unlike the other hide
        // coroutines, no button sound plays here.
        luckySpinGame.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(1f);

        luckySpinGame.SetActive(false);
    }

    public void ShowVipMemberPopup()
    {
        vipMemberPopup.SetActive(true);
        vipMemberPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void HideVipMemberPopup()
    {
        StartCoroutine("HideVipMemberPopupCoroutine");
    }

    public IEnumerator HideVipMemberPopupCoroutine()
    {
        SoundManager.Instance.Play_ButtonClick();
        vipMemberPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(1f);

        vipMemberPopup.SetActive(false);
    }

    public void WatchVideoPlusClicked()
    {
        // coinsVideoReward is parsed with int.Parse, which throws if the string is not an integer;
        // WatchVideo parses the same value.
        ZenvirixCMS.Instance.IsVideoRewardAvailable(int.Parse(ZenvirixCMS.coinsVideoReward));
    }

    public void ShowWatchVideoPopup()
    {
        watchVideoPopup.SetActive(true);

        watchVideoPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void CloseWatchVideoPopup()
    {
        StartCoroutine("HideWatchVideoPopup");
    }

    IEnumerator HideWatchVideoPopup()
    {
        // This flag keeps Update from restarting the 0.5-second close while it runs.
        watchVideoClosing = true;

        SoundManager.Instance.Play_ButtonClick();

        watchVideoPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(0.5f);

        watchVideoPopup.SetActive(false);
        watchVideoClosing = false;
    }

    public void ShowVideoNotAvailablePopup()
    {
        videoNotAvailablePopup.SetActive(true);

        videoNotAvailablePopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void CloseVideoNotAvailablePopup()
    {
        StartCoroutine("HideVideoNotAvailablePopup");
    }

    IEnumerator HideVideoNotAvailablePopup()
    {
        videoNotAvailableClosing = true;

        SoundManager.Instance.Play_ButtonClick();

        videoNotAvailablePopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(0.5f);

        videoNotAvailablePopup.SetActive(false);
        videoNotAvailableClosing = false;
    }

    public void WatchVideo()
    {
        ZenvirixCMS.Instance.ShowVideoReward(int.Parse(ZenvirixCMS.coinsVideoReward));
    }

    public void WatchVideoReward()
    {
        StartCoroutine("WatchVideoRewardCoroutine");
    }

    IEnumerator WatchVideoRewardCoroutine()
    {
        //Earn Coins
        CoinsManager.coinsManager.EarnCoins(500);

        // Coins are credited first, but the text refreshes only after the reward clip and
        // TextBump, 2.5 seconds in; the watch popup starts closing at once. The amount credited is
        // a fixed 500.
        CloseWatchVideoPopup();
        yield return new WaitForSeconds(0.3f);

        watchVideoRewardAnimator.gameObject.SetActive(true);
        watchVideoRewardAnimator.Play("Reward", 0, 0);
        yield return new WaitForSeconds(2.1f);

        coinsTextAnimator.Play("TextBump", 0, 0);
        yield return new WaitForSeconds(0.1f);

        RefreshCoinsText(CoinsManager.coins.ToString());
        yield return new WaitForSeconds(0.5f);

        // The reward animator is hidden 0.5 seconds after the refresh, 3 seconds after the
        // coroutine starts.
        watchVideoRewardAnimator.gameObject.SetActive(false);
    }

    public void ToggleSound()
    {
        // The overlay is set from soundOn after the call rather than toggled locally, so it
        // follows whatever state SoundManager holds.
        SoundManager.Instance.SoundOnOff();

        if(SoundManager.soundOn == 0)
        {
            soundButtonOffImage.enabled = true;
        } else
        {
            soundButtonOffImage.enabled = false;
        }
    }

    public void ToggleMusic()
    {
        SoundManager.Instance.MusicOnOff();

        // Besides the overlay, the menu music is stopped or started to match the musicOn value
        // read after the call.
        if(SoundManager.musicOn == 0)
        {
            musicButtonOffImage.enabled = true;
            SoundManager.Instance.Stop_SlotSelectMusic();
        } else
        {
            musicButtonOffImage.enabled = false;
            SoundManager.Instance.Play_SlotSelectMusic();
        }
    }

    public void PlayButtonSound()
    {
        SoundManager.Instance.Play_ButtonClick();
    }

    public void ShowNoInternetConnectionPopup()
    {
        noInternetConnectionPopup.SetActive(true);

        noInternetConnectionPopup.transform.GetChild(0).GetComponent<Animator>().Play("ShowMenu", 0, 0);
    }

    public void CloseNoInternetConnectionPopup()
    {
        StartCoroutine("HideNoInternetConnectionPopup");
    }

    IEnumerator HideNoInternetConnectionPopup()
    {
        SoundManager.Instance.Play_ButtonClick();

        noInternetConnectionPopup.transform.GetChild(0).GetComponent<Animator>().Play("HideMenu", 0, 0);
        yield return new WaitForSeconds(0.5f);

        noInternetConnectionPopup.SetActive(false);
    }

    void Update()
    {
        // Each Escape press closes one thing, in this order: the video-unavailable popup, the
        // watch-video popup, the new-casino popup, achievements, then level-up. The new-casino
        // popup comes before level-up because both holders are active together. Each is skipped
        // while its own close runs, and the exit check runs only when none applies and both select
        // flags are true.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(videoNotAvailablePopup.activeInHierarchy && !videoNotAvailableClosing)
            {
                CloseVideoNotAvailablePopup();
            } else if(watchVideoPopup.activeInHierarchy && !watchVideoClosing)
            {
                CloseWatchVideoPopup();
            } else if(newCasinoUnlockedHolder.activeInHierarchy && !newCasinoClosing)
            {
                HideNewCasinoUnlocked();
            } else if(achievementsPopup.activeInHierarchy && !achievementsPopupClosing)
            {
                HideAchievementsPopup();
            } else if(levelUpHolder.activeInHierarchy && !levelUpClosing)
            {
                HideLevelUp();
            } else if(casinoSelectMenu.activeInHierarchy && canSelectCasino && canSelectLevel)
            {
                ZenvirixCMS.Instance.IsInterstitialAvailable(ZenvirixCMS.exitInterstitial);
            }
        }
    }

    public void OpenPrivacyPolicyURL()
    {
        Application.OpenURL("https://studio.example/privacy-policy/");
    }

    public void SetPadlockForSlot(int slotIndex)
    {
    }

    public void ClearUnlockedLevelNumberSprites()
    {
        // The count is read once and child 0 is removed on each pass. DestroyImmediate detaches it
        // at once, so the next child moves to index 0. With Destroy the children would stay until
        // the frame ends, and GetChild(0) would keep returning the same one.
        int childCount = levelUnlockedSpritesNumberHolder.transform.childCount;
        for(int i = 0; i < childCount; i++)
        {
            DestroyImmediate(levelUnlockedSpritesNumberHolder.transform.GetChild(0).gameObject);
        }
    }

    public void SetUnlockedLevelNumber(int level)
    {
        // Earlier digits are cleared first so repeated calls do not stack sprites.
        ClearUnlockedLevelNumberSprites();

        // Levels of 999 and up show three 9 sprites.
        if(level >= 999)
        {
            for(int i = 0; i < 3; i++)
            {
                Instantiate(numberSprites[9], levelUnlockedSpritesNumberHolder.transform);
            }
        } else
        {
            //Hundreds
            int numberParsed = level / 100;
            // The hundreds digit is skipped when zero, so no leading zero appears; 105 gives 1
            // here.
            if(numberParsed > 0)
            {
                Instantiate(numberSprites[numberParsed], levelUnlockedSpritesNumberHolder.transform);
            }

            //Tens
            numberParsed = (level % 100) / 10;
            // A zero tens digit is still shown when a hundreds digit exists: 105 gives 1, 0, 5,
            // while 42 gives 4, 2 and 7 gives only 7.
            if(numberParsed > 0 || level >= 100)
            {
                Instantiate(numberSprites[numberParsed], levelUnlockedSpritesNumberHolder.transform);
            }

            //Last number
            numberParsed = level % 10;
            // The ones digit is always drawn, so level 0 shows a single 0 sprite.
            Instantiate(numberSprites[numberParsed], levelUnlockedSpritesNumberHolder.transform);
        }
    }
}
