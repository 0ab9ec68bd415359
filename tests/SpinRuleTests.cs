/*
 * Checks the spin rules that GameplayManager applies to a hand-set grid, with no reel animation
 * involved: line pays, near misses, scatter counts, win tiers and the pay table. A few tests also
 * run whole spins in a World to see how those rules show on screen and in the saved values. Most
 * tests reach the GameplayManager through its Instance after ToLevel, then write slotMachine
 * directly through Grid. Each test builds its own World inside a using block, so no state carries
 * from one test to the next.
 */
using System.Linq;
using SlotPlayer;
using UnityEngine;
using Xunit;

namespace SlotTests
{
    // The rules that a spin's result rests on, run on the GameplayManager that Level1's builder made.
    public class SpinRuleTests
    {
        // Sets the grid by rows (row 0 first), a character a symbol: 0-9, W wild, F free spins, L lucky.
        static void Grid(GameplayManager g, params string[] rows)
        {
            // Reads rows[row][column] but writes slotMachine[column][row], so the first index is
            // the reel. A character's symbol is its place in the string, so 'W' is 10, 'F' 11 and
            // 'L' 12. A character outside the string gives -1. Exactly three rows of at least five
            // characters are needed.
            for (int row = 0; row < 3; row++)
                for (int column = 0; column < 5; column++)
                    g.slotMachine[column][row] = "0123456789WFL".IndexOf(rows[row][column]);
        }

        /// <summary>
        /// The same row three times makes each column a single symbol, so any line that takes one
        /// cell per column reads 0 1 2 3 4, which pays nothing.
        /// </summary>
        const string Noise = "01234";

        [Fact]
        public void LinesPayFromTheLeftWithWildsUntilBrokenAndOnlyWhilePlayed()
        {
            using (var w = new World())
            {
                w.ToLevel();
                GameplayManager g = GameplayManager.Instance;
                // Bet 2 on one line, so each expected pay below is twice the pay-table value.
                g.betPerLineWhileSpinning = 2;
                g.linesPlaying = 1;
                int Pays(string middle) { Grid(g, Noise, middle, Noise); return g.CheckLinesForWin(); }

                Assert.Equal(0, Pays(Noise));
                // Three 4s then 7 and 8: the pay table gives 15 for three 4s, which is 30 at bet
                // 2.
                Assert.Equal(2 * 15, Pays("44478"));
                Line line1 = g.linesIndicatorsHolder.GetChild(0).GetComponent<Line>();
                Assert.Equal(new[] { true, true, true, false, false }, line1.fields.Select(f => f.activeSelf));
                // Two wilds pay as wilds, then count towards the 3s that follow them.
                Assert.Equal(2 * (10 + 30), Pays("WW337"));
                // Three wilds pay 100, and the free-spin symbol ends the run, so the trailing 0
                // adds nothing.
                Assert.Equal(2 * 100, Pays("WWWF0"));
                Assert.Equal(2 * 50000, Pays("WWWWW"));
                // The lucky symbol also breaks a line: only the leading two 5s pay, which is 1 x
                // bet.
                Assert.Equal(2 * 1, Pays("55L55"));
                // A line that starts with a scatter symbol pays nothing, even though four wilds
                // follow it.
                Assert.Equal(0, Pays("FWWWW"));
                Assert.Equal(0, Pays("LWWWW"));

                // Line 2 is row 0: unpaid until two lines are played.
                Grid(g, "99999", Noise, Noise);
                Assert.Equal(0, g.CheckLinesForWin());
                g.linesPlaying = 2;
                // Five 9s pay 1000, which is 2000 at bet 2, once row 0's line is among those
                // played.
                Assert.Equal(2 * 1000, g.CheckLinesForWin());
            }
        }

        /// <summary>
        /// CheckNearMiss returns a code for the line, positive when the four alike run from the
        /// left and negative when they run from the right. The tests give 77 for line index 0 and 1
        /// for index 1.
        /// </summary>
        [Fact]
        public void ANearMissIsFourAlikeOnAPlayedLineFromTheLeftOrTheRight()
        {
            using (var w = new World())
            {
                w.ToLevel();
                GameplayManager g = GameplayManager.Instance;
                g.linesPlaying = 15;
                // Each call rewrites all three rows, so a line from an earlier call cannot leak
                // into the next one.
                int NearMiss(params string[] rows) { Grid(g, rows); return g.CheckNearMiss(); }

                Assert.Equal(0, NearMiss(Noise, Noise, Noise));
                // Line 1 (index 0, coded 77) from the left, the wild counting.
                Assert.Equal(77, NearMiss(Noise, "01000", Noise));
                Assert.Equal(77, NearMiss(Noise, "0W100", Noise));
                // From the right: negative.
                Assert.Equal(-77, NearMiss(Noise, "12W22", Noise));
                Assert.Equal(-77, NearMiss(Noise, "F1111", Noise));
                // Line 2 (index 1) is row 0; not checked while only line 1 is played.
                Assert.Equal(1, NearMiss("01000", Noise, Noise));
                Assert.Equal(-1, NearMiss("288W8", Noise, Noise));
                g.linesPlaying = 1;
                // Row 0 now lies outside the one played line, and the middle row is Noise, so
                // nothing counts.
                Assert.Equal(0, NearMiss("01000", Noise, Noise));
            }
            // A spin that stops with line 2 reading 2 8 8 W 8 and no other line alike shows it.
            using (var w = new World(1, data =>
            {
                // With seed 1 the top, middle and bottom rows show these entries, reel by reel:
                // 3 2 1, 0 6 5, 5 4 3, 5 4 3 and 2 1 0.
                Reels r = data.levels["Level1"];
                // Tracing the top row: reel1[3]=2, reel2[0]=8, reel3[5]=8, reel4[5]=10 (wild) and
                // reel5[2]=8, which reads 2 8 8 W 8. The middle row reads 0 1 2 3 4.
                r.reel1 = new[] { 9, 5, 0, 2, 9, 9, 9 };
                r.reel2 = new[] { 8, 9, 9, 9, 9, 6, 1 };
                r.reel3 = new[] { 9, 9, 9, 7, 2, 8, 9 };
                r.reel4 = new[] { 9, 9, 9, 9, 3, 10, 9 };
                r.reel5 = new[] { 0, 4, 8, 9, 9, 9, 9 };
            }))
            {
                // Spins and waits 5 s until the reels stop and the result popup shows.
                w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                string shown = w.Show();
                Assert.Contains("popup Canvas/Popups/NearMissHolder", shown);
                Assert.Contains("WinHolder/RoundWonText: \"0\"", shown);
                // The near-miss line animation plays only after this extra 2.5 s.
                w.Run("wait 2.5");
                Assert.Contains("Lines/Line2: <NearMiss>", w.Show());
            }
        }

        /// <summary>
        /// The saved ScatterFactor of 2 doubles the experience given for each free-spin symbol.
        /// </summary>
        [Fact]
        public void FreeAndLuckySpinSymbolsCountAnywhereOnTheReels()
        {
            using (var w = new World(1, null, SpinTests.Saved("ScatterFactor", 2)))
            {
                w.ToLevel();
                GameplayManager g = GameplayManager.Instance;
                void Scatter(int free, int lucky)
                {
                    // Fs come first, then Ls, then 0s, cut into rows of five. Scatter(7, 6) puts
                    // seven Fs across row 0 and row 1. free + lucky must not exceed 15, or the
                    // padding count goes negative and new string throws.
                    string cells = new string('F', free) + new string('L', lucky) + new string('0', 15 - free - lucky);
                    Grid(g, cells.Substring(0, 5), cells.Substring(5, 5), cells.Substring(10, 5));
                    g.CheckForLuckySpinsAndBonusExp();
                }

                // Taken after ToLevel, so only the experience added by the scatter check is
                // measured.
                int experience = w.SavedInt("PlayerExperience");
                Scatter(2, 2);
                Assert.Equal((0, 0), (g.freeSpinCounter, g.luckySpinCounter));
                Assert.False(g.freeSpin || g.luckySpin);
                // 50 x the scatter factor for each free-spin symbol, even below three.
                Assert.Equal(experience + 2 * 50 * 2, w.SavedInt("PlayerExperience"));

                Scatter(3, 3);
                // Three free-spin symbols give 3 spins, and three lucky symbols give 1 lucky spin.
                // Both flags turn on.
                Assert.Equal((3, 1), (g.freeSpinCounter, g.luckySpinCounter));
                Assert.True(g.freeSpin && g.luckySpin);
                // Free spins add up; lucky spins are replaced.
                Scatter(4, 4);
                // Four free-spin symbols add 5 to the 3 already held, which makes 8. Four lucky
                // symbols set the lucky count to 2.
                Assert.Equal((3 + 5, 2), (g.freeSpinCounter, g.luckySpinCounter));
                Scatter(7, 6);
                // Seven free-spin symbols add 10, which makes 18. Six lucky symbols set the lucky
                // count to 5.
                Assert.Equal((8 + 10, 5), (g.freeSpinCounter, g.luckySpinCounter));
                Scatter(0, 0);
                // No scatters leave the free spins at 18 but reset the lucky spins to 0.
                Assert.Equal((18, 0), (g.freeSpinCounter, g.luckySpinCounter));
            }
        }

        [Fact]
        public void TheLastFreeSpinReturnsToPaidSpins()
        {
            using (var w = new World(1, SpinTests.Reels(0, 1, 2, 3, 4)))
            {
                w.ToLevel();
                // Exactly one free spin is left before it starts.
                GameplayManager.Instance.freeSpinCounter = 1;
                GameplayManager.Instance.StartFreeSpin();
                w.Run("wait 0.5");
                Assert.Contains("AutoSpinButton/FreeSpinsLeft/Counter: \"0\"", w.Show());
                w.Run("wait 4");
                string after = w.Show();
                Assert.Contains("SpinButton/Spin: [spin]", after);
                Assert.Contains("AutoSpinButton/AutoSpin: [auto_spin]", after);
                Assert.False(GameplayManager.Instance.freeSpin);
                // Reels 0 1 2 3 4 win nothing, and the free spin cost nothing, so the coins stay
                // at the start value.
                Assert.Equal(5000, w.SavedInt("Coins"));
                w.Run("GameplayManager BetButton");
                // Back on paid spins, a spin takes 15 lines x bet 1.
                Assert.Equal(4985, w.SavedInt("Coins"));
            }
        }

        /// <summary>
        /// Traced through the cases: 40 is 20x the bet and shows no tier, 60 and 100 are 30x and
        /// 50x (big), 200 is 100x (mega) and 100000 is 50000x (jackpot).
        /// </summary>
        [Fact]
        public void WinTiersAreThirtyAHundredAndFiftyThousandTimesTheBet()
        {
            // One line at a bet of 2: three 6s pay 40, three 7s 60, three 9s 100, five 4s 200, five wilds 100000.
            (int[] reels, string tier)[] cases =
            {
                (new[] { 6, 6, 6, 0, 1 }, null),
                (new[] { 7, 7, 7, 0, 1 }, "BigWinHolder"),
                (new[] { 9, 9, 9, 0, 1 }, "BigWinHolder"),
                (new[] { 4, 4, 4, 4, 4 }, "MegaWinHolder"),
                (new[] { 10, 10, 10, 10, 10 }, "JackpotWinHolder"),
            };
            // Each case builds its own World, so no earlier popup or achievement carries over.
            foreach (var c in cases)
                using (var w = new World(1, SpinTests.Reels(c.reels)))
                {
                    // The bet menu is opened before SetBetPerLine. Index 1 sets a bet of 2, and
                    // one line keeps the win to the single middle-row line.
                    w.ToLevel().Run("GameplayManager SetNumberOfLinesPrayerIsGamblingOn 1", "GameplayManager ToggleBetSetMenu",
                        "GameplayManager SetBetPerLine 1", "GameplayManager BetButton", "wait 5");
                    string shown = w.Show();
                    // Only the case's own tier popup may show, and the others must not.
                    foreach (string tier in new[] { "BigWinHolder", "MegaWinHolder", "JackpotWinHolder" })
                        Assert.Equal(tier == c.tier, shown.Contains("popup Canvas/Popups/" + tier));
                }
        }

        /// <summary>
        /// CalculateWinForSign is called directly, with betPerLineWhileSpinning as the multiplier.
        /// </summary>
        [Fact]
        public void ThePayTableScalesCoinsByTheBetButNotSpins()
        {
            // Per symbol 0-12, the pay for 2, 3, 4 and 5 on a line; 11 and 12 are free and lucky spins.
            int[][] table =
            {
                new[] { 0, 3, 15, 50 }, new[] { 0, 4, 20, 60 }, new[] { 0, 5, 25, 70 }, new[] { 0, 7, 30, 80 },
                new[] { 0, 15, 50, 100 }, new[] { 1, 15, 75, 200 }, new[] { 2, 20, 100, 250 }, new[] { 2, 30, 150, 500 },
                new[] { 3, 40, 200, 750 }, new[] { 5, 50, 250, 1000 }, new[] { 10, 100, 1000, 50000 },
                new[] { 0, 3, 5, 10 }, new[] { 0, 1, 2, 5 },
            };
            using (var w = new World())
            {
                w.ToLevel();
                GameplayManager g = GameplayManager.Instance;
                g.betPerLineWhileSpinning = 3;
                for (int symbol = 0; symbol < 13; symbol++)
                {
                    // Symbols 11 and 12 are compared against the table unscaled. Symbol 4 with
                    // three hits gives 15 x 3 = 45, but symbol 11 with five gives 10.
                    int bet = symbol < 11 ? 3 : 1;
                    // A single symbol never pays, for any symbol.
                    Assert.Equal(0, g.CalculateWinForSign(symbol, 1));
                    for (int hits = 2; hits <= 5; hits++)
                        Assert.Equal(table[symbol][hits - 2] * bet, g.CalculateWinForSign(symbol, hits));
                }
            }
        }

        /// <summary>
        /// Each spin adds 15 experience. From 27490 the first spin reaches 27505 and level 11, and
        /// the second reaches 27520, the threshold set in levelPrefs[11], which gives level 12.
        /// </summary>
        [Fact]
        public void ASecondNewCasinoInOneVisitShowsAndClosesWithEscape()
        {
            // Casino 3 opens at level 12 here, with the 18 lines of casino 2: no new-line animation.
            using (var w = new World(1, data =>
            {
                SpinTests.Reels(0, 1, 2, 3, 4)(data);
                data.config.casinoUnlockLevels[2] = 12;
                data.config.casinoLines[2] = 18;
                data.config.levelPrefs[11].experience = 27520;
            }, SpinTests.Saved("PlayerLevel", 10, "PlayerExperience", 27490)))
            {
                w.ToLevel();
                foreach (string level in new[] { "11", "12" })
                {
                    // The first Escape closes the level-up popup, and the new-casino popup follows
                    // it.
                    w.Run("GameplayManager BetButton", "wait 5", "key Escape", "wait 2.5");
                    string casino = w.Show();
                    Assert.Contains("LevelHolder/LevelText: \"" + level + "\"", casino);
                    Assert.Contains("popup Canvas/Popups/NewCasinoUnlockedHolder", casino);
                    // Casino 2 brings 18 lines over 15, so it shows the new-line state. Casino 3
                    // brings the same 18, so it shows the idle state instead.
                    Assert.Contains(level == "11" ? "<NewLineOpen>" : "<NewCasinoUnlockedIdle>", casino);
                    w.Run("key Escape", "wait 2");
                    Assert.DoesNotContain("popup", w.Show());
                }
                // Only after both casinos, this flag is 1 and the line maximum has stayed at 18.
                Assert.Equal(1, w.SavedInt("CasinoVisitorAchievement1"));
                Assert.Equal(18, w.SavedInt("MaxLines"));
            }
        }

        [Fact]
        public void TheLevelUpNumberKeepsItsTensDigit()
        {
            using (var w = new World())
            {
                w.ToLevel().Run("GameplayManager SetUnlockedLevelNumber 105");
                Transform digits = GameplayManager.Instance.levelUnlockedSpritesNumberHolder.transform;
                // Each digit sprite's name is cut after its first six characters, "digit_", and
                // the digits are joined in child order. A lost tens digit would read "15".
                Assert.Equal("105", string.Concat(Enumerable.Range(0, digits.childCount)
                    .Select(i => digits.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite.name.Substring(6))));
            }
        }

        [Fact]
        public void AVipsTenthDayOfSpinsPaysTheTenDaysAchievement()
        {
            // Stored in the same short-date form that the saved LastSpinDate is compared against,
            // one day back.
            string yesterday = System.DateTime.Now.AddDays(-1).ToShortDateString();
            using (var w = new World(1, SpinTests.Reels(0, 1, 2, 3, 4), SpinTests.Saved("IzVIP", 1, "LastSpinDate", yesterday, "ConsecutiveSpinDays", 9)))
            {
                w.ToLevel().Run("GameplayManager BetButton");
                Assert.Equal(1, w.SavedInt("SpecialAchievement1"));
                // Its own reward of 10000, and with it 10,000 in pocket (500, +10% for a VIP).
                Assert.Equal(5000 - 15 + 10000 + 550, w.SavedInt("Coins"));
            }
        }
    }
}
