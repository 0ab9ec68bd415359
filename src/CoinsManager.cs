/*
 * Keeps the player's coin balance and a timed coin reward in static fields shared across scenes,
 * and writes every balance change to PlayerPrefs as it happens. Awake either seeds a first-launch
 * balance and starts a fresh countdown, or calls SetCoinsVariables to reload the balance and
 * subtract the time spent away from the saved countdown. A real-time coroutine counts the wait
 * down to zero. ClaimCoins pays the reward and restarts the countdown. The quit and pause handlers
 * write the exit time and remaining seconds that SetCoinsVariables reads back. EarnCoins also
 * checks balance thresholds and pays achievement rewards through itself, updating the coin text of
 * the gameplay or level-select screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Awake stores the instance in coinsManager and marks it DontDestroyOnLoad, so other scripts can
/// reach it statically after scene changes.
/// </summary>
public class CoinsManager : MonoBehaviour {
    /// <summary>
    /// Current balance. Every method here that changes it saves it to the "Coins" key right away,
    /// which lets SetCoinsVariables reload it on launch or resume without losing coins.
    /// </summary>
    public static int coins;
    /// <summary>
    /// The amount ClaimCoins adds, taken from GlobalVariables both on first launch and on every
    /// reload.
    /// </summary>
    public static int coinsReward;
    /// <summary>
    /// Full length of one reward wait in seconds. Awake copies it from GlobalVariables, truncating
    /// any fraction, and ClaimCoins restarts the countdown from it.
    /// </summary>
    [Header("Vreme za jedan reward u sekundama")]
    public static int timeForOneCoinsReward;
    /// <summary>
    /// Seconds still to wait, where 0 means the reward is due. It is written to
    /// "TimeLeftForCoinsReward" only by the quit and pause handlers, not on each tick.
    /// </summary>
    public static int secondsLeftForNextCoinsReward;
    /// <summary>
    /// Set when the countdown reaches zero or the time away already covered it, and cleared by
    /// ClaimCoins. While it is true, pausing saves nothing.
    /// </summary>
    public static bool coinsRewardReady;

    /// <summary>
    /// Static handle to the live instance, set in Awake. EarnCoins calls itself through it when
    /// paying achievement rewards.
    /// </summary>
    public static CoinsManager coinsManager;

    public void Awake() {
        // Read first so the first-launch countdown below starts from it.
        timeForOneCoinsReward = (int)GlobalVariables.timeForOneCoinsReward;

        // A missing "Coins" key marks a first launch. The balance starts at 5000 and is saved at
        // once, so every later launch takes the else branch.
        if (!PlayerPrefs.HasKey("Coins")) {
            coins = 5000;
            coinsReward = GlobalVariables.coinsReward;

            PlayerPrefs.SetInt("Coins", coins);
            PlayerPrefs.Save();

            // A first launch arms a full reward interval and starts counting it down.
            secondsLeftForNextCoinsReward = timeForOneCoinsReward;
            StartCoroutine("CountSecondsForCoinsReward");
        } else {
            // Returning launch: restore the balance and the countdown from what the quit or pause
            // handler saved.
            SetCoinsVariables();
        }

        coinsManager = this;
        // Keeps this object alive across scene loads, so the countdown coroutine keeps running
        // when scenes change.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Rebuilds the balance and the countdown from PlayerPrefs, on a returning launch and on every
    /// resume from pause. The wall-clock time since the saved exit is subtracted from the saved
    /// remaining seconds. For example, 300 saved and 120 elapsed leaves 180 and restarts the
    /// countdown, while 400 elapsed marks the reward ready at 0.
    /// </summary>
    public void SetCoinsVariables() {
        DateTime now = System.DateTime.Now;

        long lastExitTimeBinary;
        DateTime lastExitTime;

        // The exit time is stored as a DateTime.ToBinary value in string form. Without it, now is
        // used, so the elapsed time is zero and the saved remaining seconds are kept as they are.
        if (PlayerPrefs.HasKey("ExitTime")) {
            lastExitTimeBinary = Convert.ToInt64(PlayerPrefs.GetString("ExitTime"));
            lastExitTime = DateTime.FromBinary(lastExitTimeBinary);
        } else {
            lastExitTime = DateTime.Now;
        }

        coinsReward = PlayerPrefs.GetInt("CoinsReward");

        TimeSpan timeSinceExit = now.Subtract(lastExitTime);

        coins = PlayerPrefs.GetInt("Coins");

        // This assignment replaces the value just read from "CoinsReward", so ClaimCoins pays the
        // reward configured in GlobalVariables.
        coinsReward = GlobalVariables.coinsReward;

        // GetInt returns 0 for a missing key, so with no saved countdown the reward counts as
        // ready. Elapsed seconds are truncated to whole seconds before the comparison.
        if (((int)timeSinceExit.TotalSeconds) >= PlayerPrefs.GetInt("TimeLeftForCoinsReward")) {
            coinsRewardReady = true;
            secondsLeftForNextCoinsReward = 0;
        } else {
            coinsRewardReady = false;
            secondsLeftForNextCoinsReward = PlayerPrefs.GetInt("TimeLeftForCoinsReward");
            // A clock set back makes the elapsed time negative, which lengthens the wait: 100
            // saved and -50 elapsed leaves 150.
            secondsLeftForNextCoinsReward -= (int)timeSinceExit.TotalSeconds;

            // In this method the countdown restarts only on this branch. On the ready branch the
            // wait stays at 0 until ClaimCoins starts a new one.
            StartCoroutine("CountSecondsForCoinsReward");
        }
    }

    /// <summary>
    /// Ticks once per real-time second, so the countdown ignores Time.timeScale. At zero it flags
    /// the reward as ready and leaves the wait at zero until ClaimCoins starts the next interval.
    /// It is stopped only through OnApplicationPause.
    /// </summary>
    private IEnumerator CountSecondsForCoinsReward() {
        while(secondsLeftForNextCoinsReward > 0) {
            yield return new WaitForSecondsRealtime(1f);
            secondsLeftForNextCoinsReward--;
        }

        coinsRewardReady = true;
    }

    /// <summary>
    /// Pays coinsReward and restarts the full countdown. The balance is raised directly rather than
    /// through EarnCoins, so no achievement thresholds are checked here.
    /// </summary>
    public void ClaimCoins() {
        // The wait is reset before the coroutine restarts at the end of this method, so its loop
        // starts from the full interval.
        secondsLeftForNextCoinsReward = timeForOneCoinsReward;
        coinsRewardReady = false;

        coins += coinsReward;
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();

        // Refreshes the visible total in the main menu or the level scene. In the level scene
        // GameplayManager keeps its own coins copy, which is first overwritten with the new
        // balance. Other scenes get no text update.
        if(SceneManager.GetActiveScene().name == "MainMenu") {
            LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
        }else if(SceneManager.GetActiveScene().name == "Level") {
            GameplayManager.Instance.coins = coins;
            GameplayManager.Instance.RefreshCoinsText(coins.ToString());
        }
        

        StartCoroutine("CountSecondsForCoinsReward");
    }

    /// <summary>
    /// Subtracts and saves with no lower bound, so spending 700 from 500 leaves -200. No
    /// achievement checks run here.
    /// </summary>
    public void SpendCoins(int amount) {
        coins -= amount;
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds and saves the amount, then checks eight balance tiers, from 5,000,000 down to 10,000,
    /// for achievements not yet unlocked. Each tier that fires pays its reward by calling EarnCoins
    /// again, so the nested call re-tests every tier against the raised balance before this pass
    /// goes on.
    /// </summary>
    public void EarnCoins(int amount) {
        coins += amount;

        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.Save();

        // Check achievements

        if (SceneManager.GetActiveScene().name.Contains("Level")) {
            // Tiers are tested highest first. The second argument of the achievement calls equals
            // the index into the moneyInPocket arrays, here 7.
            if (coins >= 5000000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 7)) {
                // Unlocked before the payout. The nested EarnCoins call below tests this tier
                // again through AchievementIsAlreadyUnlocked.
                GameplayManager.Instance.UnlockAchievement(2, 7);

                // Non-VIP players get the configured reward. VIP players get it multiplied by 1.1
                // and truncated, so 1000 becomes 1100 and 999 becomes 1098.
                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[7],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[7],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7]);

                    // GameplayManager keeps its own coins count, and this branch raises it by the
                    // same reward alongside the static balance.
                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7];
                    // The reward goes through EarnCoins, so it is saved and may fire further tiers
                    // inside the nested call.
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[7],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[7],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                // The text shows GameplayManager's count, not the static balance.
                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // This tier is reached even when the 5,000,000 tier fired above, so a balance past
            // several thresholds unlocks them all in one call. For example, rising from 9,000 to
            // 60,000 meets 50,000, 20,000 and 10,000.
            if (coins >= 2000000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 6)) {
                GameplayManager.Instance.UnlockAchievement(2, 6);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[6],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[6],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[6],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[6],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // Same pattern for 1,000,000 at index 5.
            if (coins >= 1000000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 5)) {
                GameplayManager.Instance.UnlockAchievement(2, 5);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[5],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[5],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[5],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[5],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // Same pattern for 500,000 at index 4.
            if (coins >= 500000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 4)) {
                GameplayManager.Instance.UnlockAchievement(2, 4);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[4],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[4],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[4],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[4],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // Same pattern for 100,000 at index 3.
            if (coins >= 100000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 3)) {
                GameplayManager.Instance.UnlockAchievement(2, 3);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[3],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[3],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[3],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[3],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // Same pattern for 50,000 at index 2.
            if (coins >= 50000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 2)) {
                GameplayManager.Instance.UnlockAchievement(2, 2);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[2],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[2],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[2],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[2],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // Same pattern for 20,000 at index 1.
            if (coins >= 20000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 1)) {
                GameplayManager.Instance.UnlockAchievement(2, 1);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[1],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[1],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[1],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[1],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

            // The lowest tier, 10,000 at index 0, is tested last in the level branch.
            if (coins >= 10000 && !GameplayManager.Instance.AchievementIsAlreadyUnlocked(2, 0)) {
                GameplayManager.Instance.UnlockAchievement(2, 0);

                if (!GlobalVariables.isVIP) {
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[0],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[0],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0]);

                    GameplayManager.Instance.coins += GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0];
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0] * 1.1f);
                    GameplayManager.Instance.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[0],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[0],
                        val);

                    GameplayManager.Instance.coins += val;
                    coinsManager.EarnCoins(val);
                }

                GameplayManager.Instance.RefreshCoinsText(GameplayManager.Instance.coins.ToString());
            }

        } else {
            // Outside a level scene the same eight tiers are checked through LevelSelectManager,
            // with no separate coins count to keep in step.
            if (coins >= 5000000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 7)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 7);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[7],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[7],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7]);

                    // Here only the static balance grows, through the nested EarnCoins call.
                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[7] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[7],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[7],
                        val);

                    coinsManager.EarnCoins(val);
                }

                // coins already includes the reward here, because the nested EarnCoins call has
                // returned.
                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            if (coins >= 2000000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 6)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 6);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[6],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[6],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[6] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[6],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[6],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            if (coins >= 1000000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 5)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 5);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[5],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[5],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[5] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[5],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[5],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            if (coins >= 500000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 4)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 4);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[4],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[4],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[4] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[4],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[4],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            if (coins >= 100000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 3)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 3);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[3],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[3],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[3] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[3],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[3],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            if (coins >= 50000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 2)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 2);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[2],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[2],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[2] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[2],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[2],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            if (coins >= 20000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 1)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 1);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[1],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[1],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[1] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[1],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[1],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }

            // Last tier of this branch. Like the others it refreshes the text on its own, so one
            // call can update the text several times.
            if (coins >= 10000 && !LevelSelectManager.levelSelectManager.AchievementIsAlreadyUnlocked(2, 0)) {
                LevelSelectManager.levelSelectManager.UnlockAchievement(2, 0);

                if (!GlobalVariables.isVIP) {
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[0],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[0],
                        GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0]);

                    coinsManager.EarnCoins(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0]);
                } else {
                    int val = (int)(GlobalVariables.globalVariables.configSO.moneyInPocketRewards[0] * 1.1f);
                    LevelSelectManager.levelSelectManager.achievementUnlockedHolder.ShowAchievement(GlobalVariables.globalVariables.configSO.moneyInPocketSprites[0],
                        GlobalVariables.globalVariables.configSO.moneyInPocketStrings[0],
                        val);

                    coinsManager.EarnCoins(val);
                }

                LevelSelectManager.levelSelectManager.RefreshCoinsText(coins.ToString());
            }
        }
    }

    /// <summary>
    /// Saves the exit time as a ToBinary string together with the remaining seconds, the pair
    /// SetCoinsVariables turns back into a countdown. Unlike pausing, this also saves when the
    /// reward is already ready, and then stores 0.
    /// </summary>
    private void OnApplicationQuit() {
        PlayerPrefs.SetString("ExitTime", DateTime.Now.ToBinary().ToString());
        PlayerPrefs.SetInt("TimeLeftForCoinsReward", secondsLeftForNextCoinsReward);
        PlayerPrefs.Save();
    }

    private void OnApplicationPause(bool paused) {
        // On pause, the pair is saved and the coroutine stopped only while a wait is running. With
        // a ready reward nothing is written.
        if (paused) {
            if (!coinsRewardReady) {
                PlayerPrefs.SetString("ExitTime", DateTime.Now.ToBinary().ToString());
                PlayerPrefs.SetInt("TimeLeftForCoinsReward", secondsLeftForNextCoinsReward);

                // Stopped because on resume the time away is taken from the saved value instead of
                // from ticks.
                StopCoroutine("CountSecondsForCoinsReward");                

                PlayerPrefs.Save();
            }
        } else {
            // Any running countdown is stopped before SetCoinsVariables, which restarts it when a
            // wait remains, so resuming does not leave two copies ticking.
            StopCoroutine("CountSecondsForCoinsReward");
            SetCoinsVariables();
        }
    }
}
