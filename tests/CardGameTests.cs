/*
 * Drives whole rounds through the World harness to check the red/black double-up game that follows
 * a slot win. Each test rigs the reels with Strips so every spin wins 15, presses buttons and
 * waits by command, then reads results from the Show text, the saved prefs and
 * LowHighGameManager.Instance. Double fixes each guess's outcome by writing the hidden cards, from
 * index 6 on, after the game has opened. The suit numbers come from the fourth test, where the
 * saved row "0,1,2,3,3,2" is dealt as hearts, diamonds, clubs, spades, spades, clubs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SlotPlayer;
using Xunit;

namespace SlotTests
{
    public class CardGameTests
    {
        // Level 1's reels: symbol 5 on the first two reels pays 1 a line on two hits, so a spin of
        // 15 lines at 1 wins 15; reel5 may carry free-spin symbols.
        static void Strips(GameData d, int reel5 = 2)
        {
            Reels r = d.levels["Level1"];
            r.reel1 = r.reel2 = new[] { 5, 5, 5, 5, 5, 5, 5 };
            r.reel3 = new[] { 0, 0, 0, 0, 0, 0, 0 };
            r.reel4 = new[] { 1, 1, 1, 1, 1, 1, 1 };
            r.reel5 = Enumerable.Repeat(reel5, 7).ToArray();
        }

        // The money-in-pocket rewards already had, so that only the card game moves the coins.
        static Dictionary<string, object> PocketDone()
        {
            var saved = new Dictionary<string, object>();
            // Keys MoneyInPocketAchievement0 to 7, each saved as 1.
            for (int i = 0; i < 8; i++) saved["MoneyInPocketAchievement" + i] = 1;
            return saved;
        }

        static LowHighGameManager Game { get { return LowHighGameManager.Instance; } }

        static string Text(World w, string name)
        {
            // Captures the quoted value after "/name: " in the Show text, or gives null when no
            // such line is shown.
            Match m = Regex.Match(w.Show(), "/" + name + ": \"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        // The card fronts that the player sees, in order.
        static string[] Fronts(World w)
        {
            // Sorts by the card's number as an integer, so Card10 comes after Card9 and not after
            // Card1.
            return Regex.Matches(w.Show("LowHighGame"), @"Card(\d+)/Front: \[(\w+)\]")
                .Cast<Match>().OrderBy(m => int.Parse(m.Groups[1].Value)).Select(m => m.Groups[2].Value).ToArray();
        }

        static bool Open(World w)
        {
            // The game counts as open only while its popup line appears in the Show text.
            return w.Show().Contains("popup Canvas/LowHighGame");
        }

        // A winning spin, then the double button; the hidden cards dealt as given.
        static void Double(World w, params int[] hidden)
        {
            w.Run("GameplayManager BetButton", "wait 5", "GameplayManager PlayLowHighGame", "wait 1");
            for (int i = 0; i < hidden.Length; i++)
            {
                // Sets both the value and the sprite, so the game's check and the front the player
                // sees agree.
                Game.gameCards[6 + i] = hidden[i];
                Game.cardsImages[6 + i].sprite = Game.cards[hidden[i]];
            }
        }

        [Fact]
        public void DoubleAfterAWinLosesOrDoublesTheStakeAndTheRowCarriesOver()
        {
            using (var w = new World(2, d => Strips(d)))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                Assert.Equal("15", Text(w, "RoundWonText"));
                int coins = int.Parse(Text(w, "CoinsText"));
                w.Run("GameplayManager PlayLowHighGame", "wait 1");
                Assert.Equal("15", Text(w, "WinText"));
                // Taking the double moves the 15 out of the saved coins while the game runs.
                Assert.Equal(coins - 15, w.SavedInt("Coins"));

                string[] seen = null;
                // Guesses red up to five times while the game stays open, keeping the fronts shown
                // after each guess; the checks below show that this run ends in a loss.
                for (int guess = 0; guess < 5 && Open(w); guess++)
                {
                    w.Run("LowHighGame RedButtonPressed");
                    seen = Fronts(w);
                    w.Run("wait 1.5");
                }
                // After a loss the shown coins stay at coins − 15, and nothing of the stake comes
                // back.
                Assert.Equal((coins - 15).ToString(), Text(w, "CoinsText"));
                Assert.Equal("0", Text(w, "RoundWonText"));

                w.Run("GameplayManager BetButton", "wait 5");
                coins = int.Parse(Text(w, "CoinsText"));
                w.Run("GameplayManager PlayLowHighGame", "wait 1");
                // The next game deals the last six fronts seen in the previous game face up.
                Assert.Equal(seen.Skip(seen.Length - 6), Fronts(w));
                // Values below 2 are the red suits (0 hearts, 1 diamonds), so this guess is always
                // right and turns 15 into 30.
                w.Run(Game.gameCards[6] < 2 ? "LowHighGame RedButtonPressed" : "LowHighGame BlackButtonPressed", "wait 1.5");
                Assert.Equal("30", Text(w, "WinText"));
                w.Run("LowHighGame CashOutButton", "wait 2");
                Assert.Equal((coins - 15 + 30).ToString(), Text(w, "CoinsText"));
                // The coins read before the double already held the spin's 15, which was staked;
                // 30 came back, so the net gain is 15.
                Assert.Equal(coins + 15, w.SavedInt("Coins"));
            }
        }

        [Fact]
        public void RightGuessesDoubleOrQuadrupleAndFiveEndTheGameWithTheStreakRewardsPaidOnce()
        {
            using (var w = new World(1, d => Strips(d), PocketDone()))
            {
                w.ToLevel();
                Double(w, 1, 2, 0, 3, 1);
                int stakeOut = w.SavedInt("Coins");
                // The saved row keeps the six most recent cards, so after five more guesses it
                // holds card 5 followed by the five hidden cards.
                string history = Game.gameCards[5].ToString();
                string[] taps = { "RedButtonPressed", "BlackButtonPressed", "CardButtonPressed 0", "BlackButtonPressed", "CardButtonPressed 1" };
                // Trace: red on 1 gives 30, black on 2 gives 60, card 0 on 0 gives 240 (×4), black
                // on 3 gives 480, card 1 on 1 gives 1920.
                int[] stakes = { 30, 60, 240, 480, 1920 };
                string[] streaks = { null, null, "3 Cards in a Row", "4 Cards in a Row", "5 Cards in a Row" };
                for (int i = 0; i < 5; i++)
                {
                    string shown = w.Logged("LowHighGame " + taps[i], "show");
                    Assert.Contains("WinText: \"" + stakes[i] + "\"", shown);
                    // Each step shows the stake, what a colour guess (×2) would pay and what an
                    // exact card guess (×4) would pay.
                    Assert.Contains("RedWinText: \"" + stakes[i] * 2 + "\"", shown);
                    Assert.Contains("CardWinText: \"" + stakes[i] * 4 + "\"", shown);
                    if (streaks[i] != null) Assert.Contains("Name: \"" + streaks[i] + "\"", shown);
                    w.Run("wait 1.5");
                }
                Assert.Contains("popup Canvas/Popups/FiveInARowHolder", w.Show());
                // Coins rise by the 1920 stake plus 1000, 2000 and 5000 for the three streak
                // rewards.
                Assert.Equal(stakeOut + 1920 + 1000 + 2000 + 5000, w.SavedInt("Coins"));
                Assert.Equal(history + ",1,2,0,3,1", w.Saved()["RedBlackCards"].GetString());
                w.Run("wait 2");
                Assert.False(Open(w));
                Assert.Equal("1920", Text(w, "RoundWonText"));
                for (int i = 0; i < 3; i++) Assert.Equal(1, w.SavedInt("CardsInRowAchievement" + i));

                Double(w, 0, 0, 0);
                stakeOut = w.SavedInt("Coins");
                w.Run("LowHighGame RedButtonPressed", "wait 1.5", "LowHighGame RedButtonPressed", "wait 1.5",
                    "LowHighGame RedButtonPressed", "wait 1.5", "LowHighGame CashOutButton", "wait 2");
                // Three right reds take 15 to 120, and only that 120 comes back, because the
                // three-in-a-row reward was already paid.
                Assert.Equal(stakeOut + 120, w.SavedInt("Coins"));
            }
        }

        [Fact]
        public void AWrongGuessOfAnyKindLosesTheWholeStake()
        {
            using (var w = new World(1, d => Strips(d), PocketDone()))
            {
                w.ToLevel();
                Double(w, 0, 1);
                int stakeOut = w.SavedInt("Coins");
                // Cards 2 to 5 plus the two cards about to be turned make up the six that will be
                // saved.
                string row = string.Join(",", Game.gameCards.Skip(2).Take(4));
                // Red on hearts is right; black on diamonds is wrong and ends the game.
                w.Run("LowHighGame RedButtonPressed", "wait 1.5", "LowHighGame BlackButtonPressed", "wait 2");
                Assert.False(Open(w));
                Assert.Equal(stakeOut.ToString(), Text(w, "CoinsText"));
                Assert.Equal("0", Text(w, "RoundWonText"));
                Assert.Equal(row + ",0,1", w.Saved()["RedBlackCards"].GetString());

                Double(w, 3);
                stakeOut = w.SavedInt("Coins");
                w.Run("LowHighGame RedButtonPressed", "wait 2");
                Assert.Equal(stakeOut.ToString(), Text(w, "CoinsText"));

                Double(w, 1);
                stakeOut = w.SavedInt("Coins");
                // An exact-card guess of hearts on diamonds loses, although the colour matches.
                w.Run("LowHighGame CardButtonPressed 0", "wait 2");
                Assert.Equal(stakeOut.ToString(), Text(w, "CoinsText"));
                Assert.False(Open(w));
            }
        }

        [Fact]
        public void CashOutGivesTheStakeBackOnlyBetweenGuessesAndTheSavedRowIsDealtAgain()
        {
            var saved = PocketDone();
            saved["RedBlackCards"] = "0,1,2,3,3,2";
            using (var w = new World(1, d => Strips(d), saved))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                int coins = w.SavedInt("Coins");
                w.Run("GameplayManager PlayLowHighGame", "wait 1");
                Assert.Equal(new[] { "hearts", "diamonds", "clubs", "spades", "spades", "clubs" }, Fronts(w));
                // Cashing out before any guess returns the stake and leaves the saved row
                // unchanged.
                w.Run("LowHighGame CashOutButton", "wait 2");
                Assert.Equal(coins.ToString(), Text(w, "CoinsText"));
                Assert.Equal("0,1,2,3,3,2", w.Saved()["RedBlackCards"].GetString());

                Double(w, 2);
                coins = w.SavedInt("Coins");
                // A cash-out pressed while the guessed card is still being revealed is ignored, so
                // the game is still open 1.6 s later.
                w.Run("LowHighGame BlackButtonPressed", "LowHighGame CashOutButton", "wait 1.6");
                Assert.True(Open(w));
                w.Run("LowHighGame CashOutButton", "wait 2");
                Assert.Equal(coins + 30, w.SavedInt("Coins"));
                // The row shifts by one: the oldest card drops out and the new 2 is added at the
                // end.
                Assert.Equal("1,2,3,3,2,2", w.Saved()["RedBlackCards"].GetString());
            }
        }

        [Fact]
        public void BackInTheSlotsAutoAndFreeSpinsGoOn()
        {
            using (var w = new World(1, d => Strips(d), PocketDone()))
            {
                // After 3 s one of the five auto spins has run, so the counter shows 4.
                w.ToLevel().Run("GameplayManager StartAutoSpin 5", "wait 3");
                Assert.Equal("4", Text(w, "Counter"));
                w.Run("GameplayManager PlayLowHighGame", "wait 1");
                Assert.True(Open(w));
                w.Run("wait 3");
                // The auto spins wait while the card game is open.
                Assert.True(Open(w));
                w.Run("LowHighGame CashOutButton", "wait 2.5");
                Assert.False(Open(w));
                // After the cash-out, auto spinning goes on: the counter drops to 3 and the stop
                // button is still shown.
                Assert.Equal("3", Text(w, "Counter"));
                Assert.Contains("AutoSpinStop: [stop_auto_spin]", w.Show());
            }
            // Reel5 is all symbol 11 here, through Strips' reel5 parameter.
            using (var w = new World(1, d => Strips(d, 11), PocketDone()))
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 9");
                Assert.Equal("3", Text(w, "Counter"));
                w.Run("GameplayManager PlayLowHighGame", "wait 1");
                Assert.True(Open(w));
                int coins = w.SavedInt("Coins");
                w.Run("wait 3", "LowHighGame CashOutButton", "wait 2.5");
                Assert.False(Open(w));
                Assert.Equal("2", Text(w, "Counter"));
                Assert.Contains("FreeSpin: [free_spin]", w.Show());
                // The counter drops to 2, the free-spin button still shows, and the 15 stake is
                // returned.
                Assert.Equal(coins + 15, w.SavedInt("Coins"));
            }
        }
    }
}
