/*
 * Asset-stored configuration: per-level settings, casino lists and images, and for each
 * achievement group parallel arrays of sprite, text and reward. Within a group the three arrays
 * share indexes. CoinsManager reads the moneyInPocket group at indexes 0 to 7.
 */
using UnityEngine;

[System.Serializable]
public class Level {
    public int experience;
    public int scatterFactor;
    public int addMaxBet;
}

public class ConfigScriptableObject : ScriptableObject {
    public int[] casinoLines;
    public Level[] levelPrefs;
    public Sprite[] casinoImages;
    public Sprite[] newSkinImages;

    public Sprite[] winachievementsSprites;
    public string[] winAchievementsStrings;
    public int[] winAchievementsRewards;

    public Sprite[] casinoVisitorsSprites;
    public string[] casinoVisitorsStrings;
    public int[] casinoVisitorsRewards;

    public Sprite[] moneyInPocketSprites;
    public string[] moneyInPocketStrings;
    public int[] moneyInPocketRewards;

    public Sprite[] cardsInRowGuessedSprites;
    public string[] cardsInRowGuessedStrings;
    public int[] cardsInRowGuessedRewards;

    public Sprite[] specialAchievementsSprites;
    public string[] specialAchievementsStrings;
    public int[] specialAchievementsRewards;

    public int[] casinoUnlockLevels;
}
