/*
 * Seeds player preferences with default game settings on first launch and loads them into static
 * fields that other scripts share. Awake fills each missing key, copies the bet index, scatter and
 * line values into statics, and derives VIP state and the reward interval. It then publishes
 * itself through globalVariables and keeps its GameObject alive across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalVariables : MonoBehaviour
{
    public static int startCoinsNumber;
    public static int coinsReward;
    public static float timeForOneCoinsReward;
    public static int plusEnergy;
    public static int selectedSlotIndex;
    public static int selectedCasinoIndex;
    /// <summary>
    /// Instance field, unlike most here, so other scripts reach it through globalVariables. Awake
    /// rebuilds it as five entries of 3 each time it runs.
    /// </summary>
    public List<int> rowsByColumn;
    public static int maxBet;
    public static GlobalVariables globalVariables;
    public static int maxBetPerLineIndex;
    public static int scatterFactor;
    public static int maxLines;
    public static int maxLinesIndex;
    public static string applicationID;
    public static int gameVersionFromXML;
    public ConfigScriptableObject configSO;
    public static bool returningFromLevelScene;
    public static string sceneToLoad;
    public static bool isVIP;
    public static int maxLinesPlaying;

    void Awake()
    {
        coinsReward = 1000;
        applicationID = Application.identifier;

        returningFromLevelScene = false;
        rowsByColumn = new List<int>();
        rowsByColumn.Add(3);
        rowsByColumn.Add(3);
        rowsByColumn.Add(3);
        rowsByColumn.Add(3);
        rowsByColumn.Add(3);

        // CurrentBet and LinesPlaying are only written to storage when missing and are not copied
        // into any static field.
        if (!PlayerPrefs.HasKey("CurrentBet"))
        {
            PlayerPrefs.SetInt("CurrentBet", 20);
        }

        if (!PlayerPrefs.HasKey("MaxBetPerLineIndex"))
        {
            PlayerPrefs.SetInt("MaxBetPerLineIndex", 3);
            maxBetPerLineIndex = 3;
            PlayerPrefs.Save();
        }
        else
        {
            maxBetPerLineIndex = PlayerPrefs.GetInt("MaxBetPerLineIndex");
        }

        if (!PlayerPrefs.HasKey("ScatterFactor"))
        {
            PlayerPrefs.SetInt("ScatterFactor", 1);
            scatterFactor = 1;
            PlayerPrefs.Save();
        }
        else
        {
            scatterFactor = PlayerPrefs.GetInt("ScatterFactor");
        }

        if (!PlayerPrefs.HasKey("LinesPlaying"))
        {
            PlayerPrefs.SetInt("LinesPlaying", 15);
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey("MaxLines"))
        {
            PlayerPrefs.SetInt("MaxLines", 15);
            PlayerPrefs.SetInt("MaxLinesIndex", 0);
            maxLines = 15;
            maxLinesIndex = 0;
            PlayerPrefs.Save();
        }
        else
        {
            maxLines = PlayerPrefs.GetInt("MaxLines");
            maxLinesIndex = PlayerPrefs.GetInt("MaxLinesIndex");
        }

        // Only the key's presence counts, and its stored value is never read.
        if (PlayerPrefs.HasKey("IzVIP"))
        {
            isVIP = true;
        }
        else
        {
            isVIP = false;
        }

        // VIP players get half the non-VIP interval: 7200 against 14400.
        if (isVIP)
        {
            timeForOneCoinsReward = 7200f;
        }
        else
        {
            timeForOneCoinsReward = 14400f;
        }

        // Scripts such as LevelSelectCasino read configSO through this reference, so this Awake
        // has to run before theirs.
        globalVariables = this;

        DontDestroyOnLoad(gameObject);
    }
}
