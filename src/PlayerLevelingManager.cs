/*
 * Keeps the player's level and running experience in static fields persisted to PlayerPrefs. From
 * these it derives experience thresholds, max bet, scatter factor, and bet and line unlocks, using
 * the config's levelPrefs and casino tables. Awake loads or initializes the saved values, computes
 * thresholds and registers itself as the persistent static instance. Callers add experience, ask
 * CheckForLevelUp, then call LevelUp, which raises the level by one and saves it along with the
 * coins.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerLevelingManager : MonoBehaviour
{

    public static float levelingCoef = 0.2f;
    public static int playerLevel;
    public static int playerExperience;
    public static int nextLevelExperienceRequired;
    public static int previousLevelExperienceRequired;
    public static PlayerLevelingManager playerLevelingManager;


    void Awake()
    {
        // On first run level 1 and zero experience are saved; playerExperience is not assigned
        // here and keeps its static value.
        if(!PlayerPrefs.HasKey("PlayerLevel"))
        {
            playerLevel = 1;
            PlayerPrefs.SetInt("PlayerLevel", playerLevel);

            PlayerPrefs.SetInt("PlayerExperience", 0);

            PlayerPrefs.Save();
        }
        else
        {
            playerLevel = PlayerPrefs.GetInt("PlayerLevel");
            playerExperience = PlayerPrefs.GetInt("PlayerExperience");
        }

        CalculateNextLevelExperienceRequired();

        SetMaxBet();

        playerLevelingManager = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Experience is a running total. At level L the next threshold is levelPrefs[L].experience.
    /// Past the table it is the last entry times (1 + (L - length + 1) * 0.5): with 100 entries and
    /// a last entry of 10000, level 100 gives 15000 and level 102 gives 25000.
    /// </summary>
    public void CalculateNextLevelExperienceRequired()
    {
        // Within the table, entry [L] is the threshold for leaving level L and entry [L - 1] the
        // one at which L was reached; e.g. at level 3, next is levelPrefs[3] and previous is
        // levelPrefs[2].
        if (playerLevel < GlobalVariables.globalVariables.configSO.levelPrefs.Length)
        {
            nextLevelExperienceRequired = GlobalVariables.globalVariables.configSO.levelPrefs[playerLevel].experience;
        }
        else
        {
            nextLevelExperienceRequired = (int)(GlobalVariables.globalVariables.configSO.levelPrefs[GlobalVariables.globalVariables.configSO.levelPrefs.Length - 1].experience * (1f + (playerLevel - GlobalVariables.globalVariables.configSO.levelPrefs.Length + 1) * 0.5f));
        }

        // Level 1 always starts from 0, whatever levelPrefs[0] holds.
        if (playerLevel == 1)
        {
            previousLevelExperienceRequired = 0;
        }
        else if (playerLevel < GlobalVariables.globalVariables.configSO.levelPrefs.Length)
        {
            previousLevelExperienceRequired = GlobalVariables.globalVariables.configSO.levelPrefs[playerLevel - 1].experience;
        }
        else if (playerLevel == GlobalVariables.globalVariables.configSO.levelPrefs.Length)
        {
            // At exactly the table length, previous is the last entry and next is that entry times
            // 1.5, so the in-table and past-table formulas meet without a gap.
            previousLevelExperienceRequired = GlobalVariables.globalVariables.configSO.levelPrefs[GlobalVariables.globalVariables.configSO.levelPrefs.Length - 1].experience;
        }
        else
        {
            // The previous level's next threshold. With 100 entries and a last entry of 10000,
            // level 102 gives 10000 * 2 = 20000.
            previousLevelExperienceRequired = (int)(GlobalVariables.globalVariables.configSO.levelPrefs[GlobalVariables.globalVariables.configSO.levelPrefs.Length - 1].experience * (1f + (playerLevel - GlobalVariables.globalVariables.configSO.levelPrefs.Length) * 0.5f));
        }
    }

    public void AddExperience(int amount)
    {
        playerExperience += amount;

        PlayerPrefs.SetInt("PlayerExperience", playerExperience);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only compares and never changes the level, so passing several levels at once needs repeated
    /// check and LevelUp calls.
    /// </summary>
    public bool CheckForLevelUp()
    {
        if (playerExperience >= nextLevelExperienceRequired)
        {
            return true;
        }

        return false;
    }

    public void LevelUp()
    {
        // The level must rise before thresholds are recomputed and before levelPrefs[playerLevel -
        // 1], the new level's entry, is read. Past the table the last entry's scatter stays and no
        // bet is added.
        playerLevel++;
        CalculateNextLevelExperienceRequired();

        // Math.Min keeps the index inside the table: with 100 entries, level 101 reads entry 99
        // just as level 100 does.
        GlobalVariables.scatterFactor = GlobalVariables.globalVariables.configSO.levelPrefs[Math.Min(playerLevel, GlobalVariables.globalVariables.configSO.levelPrefs.Length) - 1].scatterFactor;
        PlayerPrefs.SetInt("ScatterFactor", GlobalVariables.scatterFactor);

        // The short-circuit length check keeps levelPrefs[playerLevel - 1] from being read past
        // the table end.
        if (playerLevel <= GlobalVariables.globalVariables.configSO.levelPrefs.Length && GlobalVariables.globalVariables.configSO.levelPrefs[playerLevel - 1].addMaxBet != 0)
        {
            GlobalVariables.maxBetPerLineIndex++;
            PlayerPrefs.SetInt("MaxBetPerLineIndex", GlobalVariables.maxBetPerLineIndex);

            if (SceneManager.GetActiveScene().name.Contains("Level"))
            {
                GameplayManager.Instance.betOffersHolder.GetChild(GlobalVariables.maxBetPerLineIndex).gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < GlobalVariables.globalVariables.configSO.casinoUnlockLevels.Length; i++)
        {
            // A casino whose unlock level equals the new level raises maxLines only if it offers
            // more lines than now, so the limit never shrinks.
            if (playerLevel == GlobalVariables.globalVariables.configSO.casinoUnlockLevels[i])
            {
                if(GlobalVariables.globalVariables.configSO.casinoLines[i] > GlobalVariables.maxLines)
                {
                    if (SceneManager.GetActiveScene().name.Contains("Level"))
                    {
                        // Uses the old maxLines, so it must run before the update below. E.g.
                        // childCount 10, maxLines 5 and 9 new lines: j runs 0 to 3, enabling line
                        // offers 4, 3, 2, 1 counted back from the end and casinoLinesButtons 5 to
                        // 8.
                        for (int j = 0; j < GlobalVariables.globalVariables.configSO.casinoLines[i] - GlobalVariables.maxLines; j++)
                        {
                            GameplayManager.Instance.linesOffersHolder.GetChild(GameplayManager.Instance.linesOffersHolder.childCount - GlobalVariables.maxLines - j - 1).gameObject.SetActive(true);

                            GameplayManager.Instance.casinoLinesButtons[GlobalVariables.maxLines + j].SetActive(true);
                        }
                    }

                    GlobalVariables.maxLinesIndex = i;
                    GlobalVariables.maxLines = GlobalVariables.globalVariables.configSO.casinoLines[i];

                    PlayerPrefs.SetInt("MaxLines", GlobalVariables.maxLines);
                    PlayerPrefs.SetInt("MaxLinesIndex", i);

                    PlayerPrefs.Save();
                }
            }
        }

        // Coins, the coin reward and the new level are saved together at the end of every level
        // up.
        PlayerPrefs.SetInt("Coins", CoinsManager.coins);
        PlayerPrefs.SetInt("CoinsReward", CoinsManager.coinsReward);
        PlayerPrefs.SetInt("PlayerLevel", playerLevel);
        PlayerPrefs.Save();
    }

    public void SetMaxBet()
    {
        // 1000 per level, e.g. level 7 gives 7000.
        GlobalVariables.maxBet = playerLevel * 1000;
    }
}
