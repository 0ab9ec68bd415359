/*
 * Reads the game's JSON data with System.Text.Json, including public fields. It then fills the
 * config's sprite arrays with named sprites from Build, each array sized by one of the config's
 * own string or reward arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SlotPlayer
{
    // The game's data file: what Unity keeps in the config asset and the scenes' inspector values.
    public sealed class GameData
    {
        public ConfigScriptableObject config;
        public Dictionary<string, Reels> levels;
        public Wheel wheel;

        public static string DefaultPath
        {
            // Resolved under the application's base directory, not the working directory.
            get { return Path.Combine(AppContext.BaseDirectory, "data", "game.json"); }
        }

        public static GameData Load(string path)
        {
            // The data classes use public fields, which System.Text.Json skips unless
            // IncludeFields is set.
            var options = new JsonSerializerOptions { IncludeFields = true };
            GameData data = JsonSerializer.Deserialize<GameData>(File.ReadAllText(path), options);
            ConfigScriptableObject c = data.config;
            c.name = "Config";
            // The new-casino popup's pictures: entry 0 is the second casino, as in casinoVisitorsRewards.
            c.casinoImages = Build.Sprites("casino", c.casinoVisitorsRewards.Length, 2);
            // Skin pictures follow the same numbering: three casino rewards give skin_2 to skin_4.
            c.newSkinImages = Build.Sprites("skin", c.casinoVisitorsRewards.Length, 2);
            // Achievement sprites start at 1, one per name, as win_achievement_1 for the first.
            c.winachievementsSprites = Build.Sprites("win_achievement", c.winAchievementsStrings.Length);
            c.casinoVisitorsSprites = Build.Sprites("visitor_achievement", c.casinoVisitorsStrings.Length);
            c.moneyInPocketSprites = Build.Sprites("pocket_achievement", c.moneyInPocketStrings.Length);
            c.cardsInRowGuessedSprites = Build.Sprites("cards_achievement", c.cardsInRowGuessedStrings.Length);
            c.specialAchievementsSprites = Build.Sprites("special_achievement", c.specialAchievementsStrings.Length);
            return data;
        }
    }

    public sealed class Reels
    {
        public int[] reel1, reel2, reel3, reel4, reel5;
    }

    public sealed class Wheel
    {
        public float[] stopingPoints;
        public WheelReward[] rewards;
    }

    public sealed class WheelReward
    {
        public int coinsMultiplier, spins, diamonds;
    }
}
