/*
 * Plays Level1 through World as a player would, then asserts on the displayed UI text, animator
 * states and saved values. Reels and Saved are shared helpers, also used by SpinRuleTests. They
 * return a GameData edit and a dictionary of saved values, both taken by World's constructor
 * before the game starts. Each test relies on the default start: 5000 coins, 15 lines and bet 1,
 * so a paid spin costs 15. Timings use "wait" steps that advance the game clock by the given
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlotPlayer;
using Xunit;

namespace SlotTests
{
    // What a slot level does, each as a player plays it in Level1.
    public class SpinTests
    {
        // Level1's five reels, each a strip of one symbol, so every spin stops on these columns.
        internal static Action<GameData> Reels(params int[] columns)
        {
            // The edit runs on the game data before the level loads, so every reel stop shows the
            // same column symbols in all three rows.
            return data =>
            {
                Reels r = data.levels["Level1"];
                // Only the first five columns are used, and fewer than five throw when the strips
                // are assigned. Reels(0, 1, 2, 3, 4) makes every row, and every line, read 0 1 2 3
                // 4.
                int[][] strips = columns.Select(s => Enumerable.Repeat(s, 7).ToArray()).ToArray();
                r.reel1 = strips[0]; r.reel2 = strips[1]; r.reel3 = strips[2]; r.reel4 = strips[3]; r.reel5 = strips[4];
            };
        }

        /// <summary>
        /// Takes key, value, key, value. A repeated key keeps its last value, an odd count throws
        /// on the missing value, and a non-string key throws on the cast.
        /// </summary>
        internal static Dictionary<string, object> Saved(params object[] pairs)
        {
            var saved = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2) saved[(string)pairs[i]] = pairs[i + 1];
            return saved;
        }

        /// <summary>
        /// Prefix of the casino HUD paths, as World.Show prints them.
        /// </summary>
        const string Ui = "Canvas/GameplayMenu/CasinoInterface/";

        [Fact]
        public void ASpinSpendsLinesTimesBetAndPaysItsWinningLines()
        {
            // Two 5s (1 x bet) start every line; reel 5 holds seven different symbols.
            using (var w = new World(1, data =>
            {
                // Reels sets all five strips first, then reel5 is replaced so that column 5 shows
                // a different symbol as it scrolls.
                Reels(5, 5, 0, 1, 2)(data);
                data.levels["Level1"].reel5 = new[] { 0, 1, 2, 3, 4, 6, 7 };
            }))
            {
                w.ToLevel();
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"5000\"", w.Show());
                // Half a second in, the spin has been paid for and the reels are still moving.
                w.Run("GameplayManager BetButton", "wait 0.5");
                string spinning = w.Show();
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"4985\"", spinning);
                Assert.Contains(Ui + "SpinButton/Stop: [stop]", spinning);
                // Experience is added when the spin starts: one point for each coin bet.
                Assert.Equal(15, w.SavedInt("PlayerExperience"));

                // The reel's animation events scroll column 5 while it spins.
                string Column5() => string.Join("\n", w.Show("Reels/Column5").Split('\n').Where(l => l.Contains("/Middle:")));
                string before = Column5();
                // Calls the reel's animation event by hand twice, to advance the column while it
                // spins.
                w.Run("Reels/Column5/Reel SetSlotColumnSprites 4", "Reels/Column5/Reel SetSlotColumnSprites 4");
                Assert.NotEqual(before, Column5());

                // A second press stops the reels early. 15 lines each pay 1 x bet for the leading
                // two 5s, which is 15.
                w.Run("GameplayManager BetButton", "wait 2.5");
                string stopped = w.Show();
                Assert.Contains(Ui + "WinHolder/RoundWonText: \"15\"", stopped);
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"5000\"", stopped);
                Assert.Contains(Ui + "SpinButton/Spin: [spin]", stopped);
                Assert.Contains("Lines/Line1: <ShowLine>", stopped);
                Assert.Equal(5000, w.SavedInt("Coins"));
                w.Run("wait 18");
                string lines = w.Show();
                Assert.Contains("Lines/Line15: <ShowLine>", lines);
                Assert.DoesNotContain("Lines/Line16:", lines);

                // Without a second press the reels stop by themselves after 3 s.
                w.Run("GameplayManager BetButton", "wait 2.9");
                Assert.Contains(Ui + "SpinButton/Stop: [stop]", w.Show());
                w.Run("wait 2");
                Assert.Contains(Ui + "SpinButton/Spin: [spin]", w.Show());
            }

            // A loss with four 0s on line 1 is a near miss.
            using (var w = new World(1, Reels(0, 1, 0, 0, 0)))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                string shown = w.Show();
                Assert.Contains("popup Canvas/Popups/NearMissHolder", shown);
                Assert.Contains(Ui + "WinHolder/RoundWonText: \"0\"", shown);
                w.Run("wait 2.5");
                Assert.Contains("Lines/Line1: <NearMiss>", w.Show());
                // A near miss pays nothing, so only the 15 spent is gone.
                Assert.Equal(4985, w.SavedInt("Coins"));
            }
        }

        [Fact]
        public void TheLineBetAndAutoSpinMenusSetTheTotals()
        {
            using (var w = new World())
            {
                // Opening one menu closes the other, so each toggle below also checks what gets
                // hidden.
                w.ToLevel().Run("GameplayManager ToggleLineSetMenu");
                string lines = w.Show();
                Assert.Contains(Ui + "LineSet: <ShowOffers>", lines);
                Assert.Contains("LineOffers/Lines15/Selected: [offer_selected]", lines);
                Assert.DoesNotContain("Lines16", lines);
                w.Run("GameplayManager ToggleBetSetMenu");
                string bets = w.Show();
                Assert.Contains(Ui + "LineSet: <HideOffers>", bets);
                Assert.Contains("BetOffers/Bet1/Selected: [offer_selected]", bets);
                Assert.Contains("BetOffers/Bet5/Value", bets);
                // The default maximum bet index is 3, a bet of 5, so no bet of 10 is offered.
                Assert.DoesNotContain("Bet10", bets);
                w.Run("GameplayManager ToggleAutoSpinMenu");
                Assert.Contains(Ui + "AutoSpinSet: <ShowOffers>", w.Show());
                Assert.Contains(Ui + "BetSet: <HideOffers>", w.Show());

                // Line count 10 and bet index 2, a bet of 3, which gives a total of 30.
                w.Run("GameplayManager ToggleLineSetMenu", "GameplayManager SetNumberOfLinesPrayerIsGamblingOn 10");
                w.Run("GameplayManager ToggleBetSetMenu", "GameplayManager SetBetPerLine 2");
                string chosen = w.Show();
                Assert.Contains(Ui + "LinesHolder/LinesText: \"10\"", chosen);
                Assert.Contains(Ui + "BetHolder/BetText: \"3\"", chosen);
                Assert.Contains(Ui + "TotalBetHolder/TotalBetText: \"30\"", chosen);
                Assert.Contains(Ui + "BetSet: <HideOffers>", chosen);
                Assert.Contains("Lines/Line10: <Visible>", chosen);
                Assert.DoesNotContain("Lines/Line11:", chosen);
                Assert.Equal(10, w.SavedInt("LinesPlaying"));
                // The saved value is the offer's index, not the bet value of 3.
                Assert.Equal(2, w.SavedInt("BetPerLineIndex"));
                w.Run("GameplayManager ToggleLineSetMenu");
                Assert.Contains("LineOffers/Lines10/Selected: [offer_selected]", w.Show());
                Assert.Contains("LineOffers/Lines15/NotSelected: [offer]", w.Show());
                w.Run("GameplayManager ToggleLineSetMenu");

                // + draws the added line over the reels, - takes it away.
                w.Run("GameplayManager IncreaseLinesPlayingNumber");
                Assert.Contains("LineIndicatorHolder: <Line>", w.Show("Reels"));
                Assert.Contains(Ui + "TotalBetHolder/TotalBetText: \"33\"", w.Show());
                w.Run("wait 1", "GameplayManager DecreaseLinesPlayingNumber", "GameplayManager DecreaseLinesPlayingNumber");
                Assert.Contains("LineIndicatorHolder: <NotLine>", w.Show("Reels"));
                Assert.Contains(Ui + "TotalBetHolder/TotalBetText: \"27\"", w.Show());
                Assert.Equal(9, w.SavedInt("LinesPlaying"));

                // Max bet takes the most lines, 15, and the highest allowed bet, 5, so the total
                // is 75.
                w.Run("GameplayManager SetMaxBet");
                string max = w.Show();
                Assert.Contains(Ui + "LinesHolder/LinesText: \"15\"", max);
                Assert.Contains(Ui + "BetHolder/BetText: \"5\"", max);
                Assert.Contains(Ui + "TotalBetHolder/TotalBetText: \"75\"", max);
                Assert.Equal(3, w.SavedInt("BetPerLineIndex"));
                // The casino has 15 lines: + adds no more.
                w.Run("GameplayManager IncreaseLinesPlayingNumber");
                Assert.Contains(Ui + "TotalBetHolder/TotalBetText: \"75\"", w.Show());
                w.Run("GameplayManager BetButton", "wait 0.5");
                // The spin is charged at the max bet: 5000 - 75.
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"4925\"", w.Show());
            }
        }

        [Fact]
        public void AutoSpinPlaysByItselfUntilStoppedOrOutOfCoins()
        {
            using (var w = new World(1, Reels(0, 1, 2, 3, 4)))
            {
                // The first auto spin starts at once, so the counter already shows 9 of 10.
                w.ToLevel().Run("GameplayManager StartAutoSpin 10", "wait 0.5");
                string first = w.Show();
                Assert.Contains(Ui + "AutoSpinButton/SpinsLeft/Counter: \"9\"", first);
                Assert.Contains(Ui + "SpinButton/AutoSpinStop: [stop_auto_spin]", first);
                w.Run("wait 3");
                string second = w.Show();
                Assert.Contains(Ui + "AutoSpinButton/SpinsLeft/Counter: \"8\"", second);
                // Two spins of 15 each have been charged after 3.5 s.
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"4970\"", second);
                w.Run("GameplayManager StopAutoSpin", "wait 8");
                string stopped = w.Show();
                Assert.Contains(Ui + "SpinButton/Spin: [spin]", stopped);
                Assert.Contains(Ui + "AutoSpinButton/AutoSpin: [auto_spin]", stopped);
                // Stopping lets the current spin finish, but no further spin is charged.
                Assert.Equal(4970, w.SavedInt("Coins"));
            }

            // 20 coins pay for one 15-coin spin. The 5 left cannot pay for the next, so auto spin
            // ends and the coins show their empty state.
            using (var w = new World(1, Reels(0, 1, 2, 3, 4), Saved("Coins", 20)))
            {
                w.ToLevel().Run("GameplayManager StartAutoSpin 10", "wait 10");
                string shown = w.Show();
                Assert.Contains(Ui + "CoinsHolder: <NoCoins>", shown);
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"5\"", shown);
                Assert.Contains(Ui + "SpinButton/Spin: [spin]", shown);
                Assert.Equal(5, w.SavedInt("Coins"));
            }

            // Free spins won during auto spin, then auto spin again: one panel of spins left at a time.
            using (var w = new World(1, data =>
            {
                Reels(0, 0, 1, 2, 3)(data);
                // Reel 1 gets a 16-entry strip, with four free-spin symbols that can stop together
                // in the column. Columns 2 to 5 read 0 1 2 3.
                data.levels["Level1"].reel1 = new[] { 0, 11, 11, 11, 11, 0, 0, 0, 0, 0, 1, 1, 1, 2, 2, 2 };
            }))
            {
                w.ToLevel().Run("GameplayManager StartAutoSpin 10");
                var seen = new List<string>();
                // Samples every 0.1 s for 25 s and records each change of the visible panel.
                // Moments with neither panel shown are not recorded.
                for (int i = 0; i < 250; i++)
                {
                    string panels = w.Show("AutoSpinButton");
                    bool spins = panels.Contains("AutoSpinButton/SpinsLeft: <ShowSpinsLeft>");
                    bool free = panels.Contains("AutoSpinButton/FreeSpinsLeft: <ShowSpinsLeft>");
                    Assert.False(spins && free, "both panels at " + i / 10.0 + " s");
                    string now = spins ? "spins" : free ? "free" : null;
                    if (now != null && (seen.Count == 0 || seen[seen.Count - 1] != now)) seen.Add(now);
                    w.Run("wait 0.1");
                }
                Assert.Equal(new[] { "spins", "free", "spins" }, seen);
            }
        }

        [Fact]
        public void ThreeFreeSpinSymbolsGiveFreeSpinsThatPlayByThemselves()
        {
            // Reel 1 is all free-spin symbols: three on the reels at every stop.
            using (var w = new World(1, Reels(11, 0, 1, 2, 3)))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 6");
                string won = w.Show();
                Assert.Contains("popup Canvas/Popups/FreeSpinHolder", won);
                Assert.Contains(Ui + "SpinButton/FreeSpin: [free_spin]", won);
                Assert.Contains(Ui + "AutoSpinButton/FreeSpinsLeft/Counter: \"3\"", won);
                Assert.Contains("AchievementUnlocked/AnimationHolder/Name: \"Free Spins\"", won);
                // 15 for the bet, 50 for each symbol.
                Assert.Equal(165, w.SavedInt("PlayerExperience"));
                // The 2000 comes with the Free Spins achievement, since no line pays.
                Assert.Equal(4985 + 2000, w.SavedInt("Coins"));

                // The first free spin starts by itself, costs nothing and wins three more.
                w.Run("wait 7.5");
                // Three left, one used, three won: 3 - 1 + 3 = 5.
                Assert.Contains(Ui + "AutoSpinButton/FreeSpinsLeft/Counter: \"5\"", w.Show());
                // The free spin still adds 165 experience, 15 for the bet and 150 for the symbols,
                // yet costs nothing, and the achievement does not pay again.
                Assert.Equal(330, w.SavedInt("PlayerExperience"));
                Assert.Equal(6985, w.SavedInt("Coins"));
            }
        }

        [Fact]
        public void ThreeLuckySymbolsOpenTheWheelWithTheLevelsBet()
        {
            using (var w = new World(1, data =>
            {
                Reels(12, 0, 1, 2, 3)(data);
                // Every wheel reward is set to 5x coins and nothing else, so the result does not
                // depend on where the wheel stops.
                foreach (WheelReward r in data.wheel.rewards) { r.coinsMultiplier = 5; r.spins = 0; r.diamonds = 0; }
            }))
            {
                // Bet index 1 makes the bet 2, and the spin costs 15 x 2 = 30.
                w.ToLevel().Run("GameplayManager ToggleBetSetMenu", "GameplayManager SetBetPerLine 1", "GameplayManager BetButton", "wait 5");
                string won = w.Show();
                Assert.Contains("popup Canvas/Popups/LuckySpinHolder", won);
                Assert.Contains("AchievementUnlocked/AnimationHolder/Name: \"Lucky Spin\"", won);
                w.Run("wait 2.5");
                string wheel = w.Show();
                Assert.Contains("popup Canvas/LuckySpinGame", wheel);
                // Three lucky symbols give one wheel spin, played at the level's bet of 2.
                Assert.Contains("LuckySpinGame/AnimationHolder/SpinsNumberText: \"1\"", wheel);
                Assert.Contains("LuckySpinGame/AnimationHolder/CurrentBetText: \"2\"", wheel);
                Assert.DoesNotContain("CoinsText", wheel);

                // The wheel pays 5 x the bet of 2, closes at 0 spins and the slots return.
                w.Run("LuckySpinGame Spin", "wait 10");
                string back = w.Show();
                Assert.DoesNotContain("LuckySpinGame", back);
                Assert.Contains(Ui + "CoinsHolder/CoinsText: \"6980\"", back);
                Assert.Contains(Ui + "SpinButton/Spin: [spin]", back);
                // The 2000 arrives with the Lucky Spin achievement, and the wheel adds 5 x 2 = 10.
                Assert.Equal(5000 - 30 + 2000 + 10, w.SavedInt("Coins"));
            }
        }

        [Fact]
        public void WinTiersShowAndTheirAchievementsPayOnce()
        {
            // Three 0s on every line: 15 x 3 = 45, a big win at a bet of 1.
            using (var w = new World(1, Reels(0, 0, 0, 1, 2)))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                string big = w.Show();
                Assert.Contains("popup Canvas/Popups/BigWinHolder", big);
                Assert.Contains("AchievementUnlocked/AnimationHolder/Name: \"Big Win\"", big);
                Assert.Contains("AchievementUnlocked/AnimationHolder/Reward: \"1000 coins\"", big);
                // 1000 is the Big Win reward.
                Assert.Equal(5000 - 15 + 45 + 1000, w.SavedInt("Coins"));
                Assert.Equal(1, w.SavedInt("WinAchievement0"));
                w.Run("wait 4", "GameplayManager BetButton", "wait 5");
                // The second big win pays only the 45 of the lines: the achievement is not paid
                // again.
                Assert.Equal(6030 - 15 + 45, w.SavedInt("Coins"));
            }

            // Five wilds on 15 lines: 750000, a jackpot; a VIP gets 10% more from achievements.
            using (var w = new World(1, Reels(10, 10, 10, 10, 10), Saved("IzVIP", 1)))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                string jackpot = w.Show();
                Assert.Contains("popup Canvas/Popups/JackpotWinHolder", jackpot);
                Assert.Contains(Ui + "WinHolder/RoundWonText: \"750000\"", jackpot);
                Assert.Contains("AchievementUnlocked/AnimationHolder/Reward: \"55000 coins\"", jackpot);
                // Five of a kind 5000, money in pocket 500..10000 (+10%), jackpot 50000 (+10%).
                Assert.Equal(5000 - 15 + 750000 + 5000 + 20350 + 55000, w.SavedInt("Coins"));
                // Each of the three achievements is saved as paid.
                foreach (string key in new[] { "WinAchievement2", "SpecialAchievement8", "MoneyInPocketAchievement4" })
                    Assert.Equal(1, w.SavedInt(key));
            }
        }

        [Fact]
        public void ALevelUpShowsItsPopupThenTheNewCasinoWithItsLinesAndBet()
        {
            // Level 11 opens casino 2 (18 lines); here it also brings a bet of 10, and lasts 100.
            using (var w = new World(1, data => { Reels(0, 1, 2, 3, 4)(data); data.config.levelPrefs[10].addMaxBet = 10; data.config.levelPrefs[11].experience = 27600; },
                Saved("PlayerLevel", 10, "PlayerExperience", 27490)))
            {
                w.ToLevel();
                Assert.Contains(Ui + "LevelHolder/LevelText: \"10\"", w.Show());
                w.Run("GameplayManager BetButton", "wait 5");
                string levelUp = w.Show();
                Assert.Contains("popup Canvas/Popups/LevelUpHolder", levelUp);
                Assert.Contains(Ui + "LevelHolder/LevelText: \"11\"", levelUp);
                // The spin's 15 experience takes the player from 27490 to 27505. A fill of 0.05 of
                // a 100-point level is 5 points in.
                Assert.Contains(Ui + "LevelHolder/ExperienceBar: [experience_bar] fill 0.05", levelUp);
                // Level 11 is drawn as two digit-1 images.
                Assert.Equal(2, levelUp.Split('\n').Count(l => l.Contains("LevelNumber/Digit1(Clone): [digit_1]")));
                w.Run("wait 1.5");
                Assert.Contains("NewBetHolder/Value: \"10\"", w.Show());

                w.Run("GameplayManager HideLevelUp", "wait 2.5");
                string casino = w.Show();
                Assert.Contains("popup Canvas/Popups/NewCasinoUnlockedHolder", casino);
                Assert.Contains("BackgroundHolder: <NewLineOpen>", casino);
                Assert.Contains("BackgroundHolder/NewLinesText: \"18\"", casino);
                Assert.Contains("BackgroundHolder/EnterCasinoCoinsText: \"10000\"", casino);
                Assert.Contains("CasinoImage: [casino_2]", casino);
                Assert.Contains("NewSkinImage: [skin_2]", casino);
                // The visitor reward, and with it 10,000 in pocket (500).
                Assert.Equal(4985 + 10000 + 500, w.SavedInt("Coins"));

                w.Run("GameplayManager HideNewCasinoUnlocked", "wait 2", "GameplayManager ToggleLineSetMenu");
                string menu = w.Show();
                Assert.DoesNotContain("popup", menu);
                Assert.Contains("LineOffers/Lines18/Value", menu);
                Assert.DoesNotContain("Lines19", menu);
                w.Run("GameplayManager ToggleBetSetMenu");
                Assert.Contains("BetOffers/Bet10/Value", w.Show());
                Assert.Equal(11, w.SavedInt("PlayerLevel"));
                Assert.Equal(18, w.SavedInt("MaxLines"));
                // Index 4 is the newly offered bet of 10.
                Assert.Equal(4, w.SavedInt("MaxBetPerLineIndex"));
                Assert.Equal(1, w.SavedInt("CasinoVisitorAchievement0"));
            }
        }
    }
}
