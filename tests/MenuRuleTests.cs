/*
 * Drives the main menu through World with seeded saved values and scripted commands, then checks
 * the shown text and saved values against the menu's rules. The rules covered are which
 * daily-streak day is offered and what it pays, when slots lock or say they are coming soon, which
 * wheel reward counts, and how the level-up popup closes. Daily and Level build the saved
 * dictionaries, and DayShown opens its own World and reads the offered day from the shown text.
 * Each World sits in a using block, so it is disposed before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace SlotTests
{
    // The rules the menu rests on: the daily streak, the slots' locks, the wheel's rewards,
    // the level-up popup's closing.
    public class MenuRuleTests
    {
        /// <summary>
        /// Dates Daily back by daysAgo in the current culture's short date format and stores
        /// LastRewardValue as the last day paid. A negative daysAgo puts the date in the future,
        /// and IzVIP is added only when vip is true.
        /// </summary>
        static Dictionary<string, object> Daily(int daysAgo, int lastReward, bool vip = false)
        {
            var saved = new Dictionary<string, object> { ["Daily"] = DateTime.Now.AddDays(-daysAgo).ToShortDateString(), ["LastRewardValue"] = lastReward };
            if (vip) saved["IzVIP"] = 1;
            return saved;
        }

        // The day the daily popup shows at the menu's start, or "none".
        static string DayShown(Dictionary<string, object> saved)
        {
            using (var w = new World(saved: saved))
            {
                // Takes the word inside the angle brackets, so a shown DailyRewards: <Day3> gives
                // Day3. When the popup is absent the match fails and the result is none.
                Match day = Regex.Match(w.ToMenu().Show(), "DailyRewards: <(\\w+)>");
                return day.Success ? day.Groups[1].Value : "none";
            }
        }

        [Fact]
        public void TheDailyStreakGoesOnTheNextDayWrapsAndStartsAgainAfterAGapOrAClockBack()
        {
            // Yesterday after day 5 offers day 6, and after day 6 the streak wraps to day 1. A VIP
            // player after day 5 gets Day1IsVip. A two-day gap, or a saved date one day ahead,
            // restarts at day 1, and a reward already taken today shows nothing.
            Assert.Equal("Day6", DayShown(Daily(1, 5)));
            Assert.Equal("Day1", DayShown(Daily(1, 6)));
            Assert.Equal("Day1IsVip", DayShown(Daily(1, 5, true)));
            Assert.Equal("Day1", DayShown(Daily(2, 3)));
            Assert.Equal("Day1", DayShown(Daily(-1, 3)));
            Assert.Equal("none", DayShown(Daily(0, 3)));
        }

        [Fact]
        public void EachDayOfTheStreakPaysItsAmount()
        {
            // Index day - 1 picks the amount, so day 3 must pay 2000.
            int[] pays = { 500, 1000, 2000, 4000, 6000, 10000 };
            for (int day = 1; day <= 6; day++)
            {
                // The 10,000-in-pocket achievement, won before, pays no more.
                Dictionary<string, object> saved = Daily(1, day - 1);
                saved["MoneyInPocketAchievement0"] = 1;
                using (var w = new World(saved: saved))
                {
                    w.ToMenu().Run("Dailyreward CollectDailyReward");
                    // The sums assume 5000 coins at the start, so day 3 must leave 5000 + 2000 =
                    // 7000.
                    Assert.Equal(5000 + pays[day - 1], w.SavedInt("Coins"));
                    Assert.Equal(day, w.SavedInt("LastRewardValue"));
                }
            }
        }

        static Dictionary<string, object> Level(int level)
        {
            return new Dictionary<string, object> { ["PlayerLevel"] = level };
        }

        [Fact]
        public void SlotsOpenAtTheirLevelAndThoseComingSoonSaySoOnlyPastTheFifthCasino()
        {
            using (var w = new World())
            {
                // Slot 1 of the first casino is open at the start, yet SlotSelected alone leaves
                // the scene at MainMenu after three seconds.
                w.ToMenu().Run("LevelSelectManager SelectCasino 0", "Slot1 SlotSelected", "wait 3");
                Assert.Equal("MainMenu", Engine.ActiveScene);
            }
            using (var w = new World(saved: Level(41)))
            {
                // At level 41 in the fifth casino (index 4), Slot5 has no lock, while Slot6 locks
                // and shows no unlock text.
                w.ToMenu().Run("LevelSelectManager SelectCasino 4", "wait 2.5", "Slot6 SlotSelected");
                string slots = w.Show("SlotsSelectMenu");
                Assert.DoesNotContain("Slot5/LevelUnlock", slots);
                Assert.Contains("Slot6/LevelUnlock/AnimationHolder: <Locked>", slots);
                Assert.DoesNotContain("UnlockText", slots);
            }
            using (var w = new World(saved: Level(42)))
            {
                // At level 42 Slot7 locks and shows COMING SOON. A second tap keeps the text half
                // a second later, but it is gone one second after that.
                w.ToMenu().Run("LevelSelectManager SelectCasino 4", "wait 2.5", "Slot7 SlotSelected");
                string slot = w.Show("Slot7");
                Assert.Contains("Slot7/LevelUnlock/AnimationHolder: <Locked>", slot);
                Assert.Contains("UnlockText: \"COMING SOON\"", slot);
                w.Run("wait 1", "Slot7 SlotSelected", "wait 0.5");
                Assert.Contains("COMING SOON", w.Show("Slot7"));
                w.Run("wait 1");
                Assert.DoesNotContain("COMING SOON", w.Show("Slot7"));
            }
        }

        [Fact]
        public void TheWheelPaysOnlyTheFirstOfCoinsExperienceAndSpins()
        {
            using (var w = new World())
            {
                w.ToMenu().Run("LevelSelectManager ShowLuckySpinGame");
                // The live wheel gets a single stopping point of 90 degrees, and each Spin sets a
                // single reward, so every spin lands on a known field.
                LuckySpinGame wheel = LevelSelectManager.levelSelectManager.luckySpinGame.GetComponent<LuckySpinGame>();
                wheel.stopingPoints = new float[] { 90f };
                void Spin(int coins, int spins, int diamonds, string spinsLeft)
                {
                    wheel.rewards = new[] { new LuckySpinGame.Reward(coins, spins, diamonds) };
                    w.Run("LuckySpinGame Spin", "wait 9");
                    Assert.Contains("SpinsNumberText: \"" + spinsLeft + "\"", w.Show("LuckySpinGame"));
                }

                // A field of 3 coins, 2 spins and 1 diamond pays only the coins: 3 x bet 10 gives
                // 5030, and spins drop 5 to 4. With no coins only the experience counts (50, bar
                // 0.10). With only spins the count goes 3 - 1 + 2 = 4. An empty field pays
                // nothing.
                Spin(3, 2, 1, "4");
                Assert.Equal(5030, w.SavedInt("Coins"));
                Assert.Equal(0, w.SavedInt("PlayerExperience"));
                Spin(0, 2, 1, "3");
                Assert.Equal(50, w.SavedInt("PlayerExperience"));
                Assert.Contains("ExperienceBar: [experience_bar] fill 0.10", w.Show());
                Spin(0, 2, 0, "4");
                Spin(0, 0, 0, "3");
                Assert.Equal(5030, w.SavedInt("Coins"));
                Assert.Equal(50, w.SavedInt("PlayerExperience"));
                // Precision 1 compares the wheel's final angle with the 90 degree stopping point,
                // rounded to one decimal.
                Assert.Equal(90f, wheel.wheelTransform.localRotation.eulerAngles.z, 1);
            }
        }

        [Fact]
        public void TheLevelUpPopupClosesFullyAfterAnOrdinaryLevelAndAfterTheNewCasinoAtEleven()
        {
            // At level 5 the popup opens and closes twice, showing a new bet of 20 each time and
            // leaving nothing after 1.6 seconds.
            using (var w = new World(saved: Level(5)))
            {
                w.ToMenu();
                for (int i = 0; i < 2; i++)
                {
                    w.Run("LevelSelectManager ShowLevelUp", "wait 1.6");
                    Assert.Contains("NewBetHolder/Value: \"20\"", w.Show());
                    w.Run("key Escape", "wait 1.6");
                    Assert.DoesNotContain("LevelUpHolder", w.Show());
                }
            }
            using (var w = new World(saved: Level(11)))
            {
                // At level 11 the first Escape leads on to the new-casino popup while the level-up
                // is still listed, and a second Escape closes both. Showing the level-up again
                // brings the new casino back.
                w.ToMenu().Run("LevelSelectManager ShowLevelUp", "key Escape", "wait 1.6");
                string casino = w.Show();
                Assert.Contains("popup Canvas/Popups/LevelUpHolder", casino);
                Assert.Contains("popup Canvas/Popups/NewCasinoUnlockedHolder", casino);
                w.Run("key Escape", "wait 1.6");
                string closed = w.Show();
                Assert.DoesNotContain("LevelUpHolder", closed);
                Assert.DoesNotContain("NewCasinoUnlockedHolder", closed);
                w.Run("LevelSelectManager ShowLevelUp", "key Escape", "wait 1.6");
                Assert.Contains("NewCasinoUnlockedHolder", w.Show());
            }
        }
    }
}
