/*
 * Exercises the main menu end to end through World. Each test seeds saved values or game data,
 * reaches the menu, and sends object-and-method commands, keys, waits in seconds and native status
 * messages. It then checks the shown scene text, the log and the saved values. Waits let
 * animations and delayed steps finish before a check, so their lengths are part of what is tested.
 * Wheel builds a GameData edit, passed to World as data, and several tests reach objects through
 * the static LevelSelectManager.levelSelectManager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SlotPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SlotTests
{
    // What the main menu does, one test each, by the player's taps and messages.
    public class MenuTests
    {
        // Every wheel field pays the same.
        static Action<GameData> Wheel(int coins, int spins, int diamonds)
        {
            // Rewrites every entry of data.wheel.rewards in place, so whichever field the wheel
            // stops on, a spin pays the chosen amounts.
            return data =>
            {
                foreach (WheelReward r in data.wheel.rewards)
                {
                    r.coinsMultiplier = coins;
                    r.spins = spins;
                    r.diamonds = diamonds;
                }
            };
        }

        [Fact]
        public void ACasinoSlidesToItsSlotsCapsTheSavedLinesAndBackReturns()
        {
            // With 27 lines saved, entering the second casino (index 1) caps the saved lines at
            // 18. Moving on to the fifth casino later still leaves 18.
            using (var w = new World(saved: new Dictionary<string, object> { ["LinesPlaying"] = 27 }))
            {
                w.ToMenu().Run("LevelSelectManager SelectCasino 1", "wait 2.5");
                string slots = w.Show();
                Assert.Contains("SlotsSelectMenu/BackButton", slots);
                Assert.DoesNotContain("CasinoSelectMenu", slots);
                Assert.Equal(18, w.SavedInt("LinesPlaying"));

                // Logged gives the log of just these commands; going back from the slots asks
                // whether interstitial 4 is available.
                Assert.Contains("[native] IsInterstitialAvailable(\"4\")", w.Logged("LevelSelectManager BackToCasinoSelect", "wait 1.2"));
                string casinos = w.Show();
                Assert.Contains("CasinoSelectMenu/Casino2: [casino_2]", casinos);
                Assert.DoesNotContain("SlotsSelectMenu", casinos);

                w.Run("LevelSelectManager SelectCasino 4", "wait 2.5");
                Assert.Equal(18, w.SavedInt("LinesPlaying"));
            }
        }

        [Fact]
        public void TheFirstSlotLoadsLevel1AndALockedSlotShakesWithTheWrongSound()
        {
            using (var w = new World())
            {
                // Slot2 of the first casino needs level 11, so at the starting level it shows the
                // lock and LVL 11 and plays CardTurnWrong.
                w.ToMenu().Run("LevelSelectManager SelectCasino 0", "wait 2.5", "Slot2 SlotSelected");
                string slot = w.Show("Slot2");
                Assert.Contains("Slot2/LevelUnlock/AnimationHolder: <Locked>", slot);
                Assert.Contains("UnlockText: \"LVL 11\"", slot);
                Assert.Contains("CardTurnWrong: playing", w.Show("SoundManager"));

                // Slot1 SelectCasino leaves MainMenu active at two seconds and has loaded Level1
                // by three.
                w.Run("Slot1 SelectCasino", "wait 2");
                Assert.Equal("MainMenu", Engine.ActiveScene);
                w.Run("wait 1");
                Assert.Equal("Level1", Engine.ActiveScene);
            }
        }

        [Fact]
        public void AchievementsShowOneTooltipAtATimeUnlockedOnesWithoutShadowAndClose()
        {
            // The asserts pair saved WinAchievement1 with Win2 and SpecialAchievement0 with
            // Special1, so saved indexes run one below the shown names. Win2 has no shadow and
            // Win1 keeps one. Opening Win1's then Win3's tooltip leaves only Win3 animated.
            using (var w = new World(saved: new Dictionary<string, object> { ["WinAchievement1"] = 1 }))
            {
                w.ToMenu().Run("LevelSelectManager ShowAchievementsPopup", "Win1 ShowTooltip", "Win3 ShowTooltip");
                string popup = w.Show("AchievementsPopup");
                Assert.Contains("Win3/AnimationHolder: <ShowTooltip>", popup);
                Assert.DoesNotContain("Win1/AnimationHolder: <", popup);
                Assert.Contains("Win1/Shadow: [locked]", popup);
                Assert.DoesNotContain("Win2/Shadow", popup);
                // In these two cases Special entries appear only for the VIP player, whose popup
                // also lacks the VIP member button.
                Assert.DoesNotContain("Special", popup);

                // Hiding the popup needs about a second of waiting before it leaves the shown
                // tree.
                w.Run("LevelSelectManager HideAchievementsPopup", "wait 1.1");
                Assert.DoesNotContain("AchievementsPopup", w.Show());
            }
            using (var w = new World(saved: new Dictionary<string, object> { ["IzVIP"] = 1, ["SpecialAchievement0"] = 1 }))
            {
                w.ToMenu().Run("LevelSelectManager ShowAchievementsPopup");
                string popup = w.Show();
                Assert.Contains("Special2/Shadow: [locked]", popup);
                Assert.DoesNotContain("Special1/Shadow", popup);
                Assert.DoesNotContain("VipMemberButton", popup);
            }
        }

        [Fact]
        public void SettingsSwitchSoundAndMusicOffAndOnAndSaveThem()
        {
            using (var w = new World())
            {
                w.ToMenu().Run("LevelSelectManager ToggleSettingsMenu");
                Assert.Contains("SettingsMenu/AnimationHolder: <Open>", w.Show());

                // Each toggle saves its flag as 0 and shows its Off image. Music is still listed
                // at volume 0 right after, and is gone a tenth of a second later.
                w.Run("LevelSelectManager ToggleSound", "LevelSelectManager ToggleMusic");
                Assert.Contains("SlotSelectMusic: playing, volume 0.00", w.Show("SoundManager"));
                w.Run("wait 0.1");
                Assert.DoesNotContain("SlotSelectMusic", w.Show("SoundManager"));
                string off = w.Show("SettingsMenu");
                Assert.Contains("SoundButton/Off: [sound_off]", off);
                Assert.Contains("MusicButton/Off: [music_off]", off);
                Assert.Equal(0, w.SavedInt("SoundOn"));
                Assert.Equal(0, w.SavedInt("MusicOn"));

                // Switching both back on restores volume 1, clears every Off image and saves 1 for
                // both flags. The settings toggle then plays Close.
                w.Run("LevelSelectManager ToggleSound", "LevelSelectManager ToggleMusic", "wait 0.1", "LevelSelectManager ToggleSettingsMenu");
                Assert.Contains("SlotSelectMusic: playing, volume 1.00", w.Show("SoundManager"));
                string on = w.Show("SettingsMenu");
                Assert.DoesNotContain("Off", on);
                Assert.Contains("SettingsMenu/AnimationHolder: <Close>", on);
                Assert.Equal(1, w.SavedInt("SoundOn"));
                Assert.Equal(1, w.SavedInt("MusicOn"));
            }
        }

        [Fact]
        public void TheWheelGivesFiveSpinsAtABetOfTenEachTimeAndClosesAtNone()
        {
            // Wheel(5, 0, 0) pays 5 x bet 10 = 50 per spin, so five spins add 250 and coins reach
            // 5250, then 5500. Each round reopens with 5 spins and bet 10, and the wheel closes a
            // second after the last spin.
            using (var w = new World(data: Wheel(5, 0, 0)))
            {
                w.ToMenu();
                for (int round = 1; round <= 2; round++)
                {
                    w.Run("LevelSelectManager ShowLuckySpinGame");
                    string wheel = w.Show("LuckySpinGame");
                    Assert.Contains("SpinsNumberText: \"5\"", wheel);
                    Assert.Contains("CurrentBetText: \"10\"", wheel);
                    for (int i = 0; i < 5; i++) w.Run("LuckySpinGame Spin", "wait 9");
                    w.Run("wait 1");
                    Assert.DoesNotContain("LuckySpinGame", w.Show());
                    Assert.Equal(5000 + round * 250, w.SavedInt("Coins"));
                }
                Assert.Contains("CoinsText: \"5500\"", w.Show());
                // Neither round may leave an exception entry in the whole log.
                Assert.DoesNotContain("[exception]", w.Log);
            }
        }

        [Fact]
        public void ThePlusButtonAsksForAVideoAndItsRewardPays500()
        {
            using (var w = new World())
            {
                w.ToMenu();
                // The plus button asks whether video 6 is ready. The native answer NotReady#6
                // opens the not-available popup, and Ready#6 after closing it opens the watch
                // popup instead.
                Assert.Contains("[native] IsVideoRewardAvailable(\"6\")", w.Logged("LevelSelectManager WatchVideoPlusClicked"));
                w.Run("ZenvirixCMS VideoRewardStatus NotReady#6");
                Assert.Contains("popup Canvas/Popups/VideoNotAvailablePopup", w.Show());
                w.Run("LevelSelectManager CloseVideoNotAvailablePopup", "wait 0.6", "ZenvirixCMS VideoRewardStatus Ready#6");
                string ready = w.Show();
                Assert.Contains("popup Canvas/Popups/WatchVideoPopup", ready);
                Assert.DoesNotContain("VideoNotAvailablePopup", ready);

                Assert.Contains("[native] ShowVideoReward(\"6\")", w.Logged("LevelSelectManager WatchVideo"));
                // Reward#6 pays 500, plays Reward and closes the watch popup. Two seconds later
                // the coins text reads 5500 and the reward overlay is gone.
                w.Run("ZenvirixCMS VideoRewardStatus Reward#6", "wait 1");
                Assert.Equal(5500, w.SavedInt("Coins"));
                string reward = w.Show();
                Assert.Contains("WatchVideoReward: <Reward>", reward);
                Assert.DoesNotContain("WatchVideoPopup", reward);
                w.Run("wait 2");
                string after = w.Show();
                Assert.Contains("CoinsText: \"5500\"", after);
                Assert.DoesNotContain("WatchVideoReward", after);
            }
        }

        [Fact]
        public void AStartTheDayAfterShowsTheNextDayAndCollectPaysAndSavesIt()
        {
            // Yesterday's date with last reward 2 offers day 3, worth 2000. Collecting brings
            // coins from 5000 to 7000 and saves day 3 and today's date, and the popup is gone 1.5
            // seconds later.
            var saved = new Dictionary<string, object> { ["Daily"] = DateTime.Now.AddDays(-1).ToShortDateString(), ["LastRewardValue"] = 2 };
            using (var w = new World(saved: saved))
            {
                w.ToMenu();
                Assert.Contains("DailyRewardPopup/DailyRewards: <Day3>", w.Show());
                w.Run("Dailyreward CollectDailyReward", "wait 1");
                Assert.Contains("CoinsText: \"7000\"", w.Show());
                Assert.Equal(7000, w.SavedInt("Coins"));
                Assert.Equal(3, w.SavedInt("LastRewardValue"));
                Assert.Equal(DateTime.Now.ToShortDateString(), w.Saved()["Daily"].GetString());
                w.Run("wait 1.5");
                Assert.DoesNotContain("DailyRewardPopup", w.Show());
            }
        }

        [Fact]
        public void AWheelLevelUpToElevenShowsTheLevelUpThenTheNewCasino()
        {
            // Level 10 with 27450 experience and a wheel that pays one diamond: the spin's 50
            // experience lifts the player exactly to level 11. The level-up shows 11 with 2 new
            // scatters and saves 18 max lines.
            var saved = new Dictionary<string, object> { ["PlayerLevel"] = 10, ["PlayerExperience"] = 27450 };
            using (var w = new World(data: Wheel(0, 0, 1), saved: saved))
            {
                w.ToMenu().Run("LevelSelectManager ShowLuckySpinGame", "LuckySpinGame Spin", "wait 9");
                string up = w.Show();
                Assert.Contains("LevelHolder/LevelText: \"11\"", up);
                // 27500 is where level 11 starts.
                Assert.Contains("LevelHolder/ExperienceBar: [experience_bar] fill 0.00", up);
                Assert.Contains("popup Canvas/Popups/LevelUpHolder", up);
                Assert.Contains("LevelUpHolder/AnimationHolder/LevelText: \"11\"", up);
                Assert.Contains("NewScatterHolder/Value: \"2\"", up);
                Assert.Equal(11, w.SavedInt("PlayerLevel"));
                Assert.Equal(18, w.SavedInt("MaxLines"));

                // Hiding the level-up opens the new-casino popup with 18 lines, a 10000 coin
                // entry, and the second casino's image and skin. Hiding that closes both.
                w.Run("LevelSelectManager HideLevelUp", "wait 1.6");
                string casino = w.Show();
                Assert.Contains("NewCasinoUnlockedHolder/AnimationHolder/BackgroundHolder/NewLinesText: \"18\"", casino);
                Assert.Contains("EnterCasinoCoinsText: \"10000\"", casino);
                Assert.Contains("CasinoImage: [casino_2]", casino);
                Assert.Contains("NewSkinImage: [skin_2]", casino);
                w.Run("LevelSelectManager HideNewCasinoUnlocked", "wait 1.6");
                string closed = w.Show();
                Assert.DoesNotContain("LevelUpHolder", closed);
                Assert.DoesNotContain("NewCasinoUnlockedHolder", closed);
            }
        }

        [Fact]
        public void EscapeClosesTheTopmostPopupThenAsksForTheExitInterstitial()
        {
            using (var w = new World())
            {
                // Achievements, then Ready#6 and NotReady#6, stack three popups, listed topmost
                // first. After Escape number i, popups j > i must still show and the rest must be
                // gone, so each Escape closes only the topmost.
                w.ToMenu().Run("LevelSelectManager ShowAchievementsPopup", "ZenvirixCMS VideoRewardStatus Ready#6", "ZenvirixCMS VideoRewardStatus NotReady#6");
                string[] popups = { "VideoNotAvailablePopup", "WatchVideoPopup", "AchievementsPopup" };
                for (int i = 0; i < popups.Length; i++)
                {
                    w.Run("key Escape", "wait 1.1");
                    string shown = w.Show();
                    for (int j = 0; j < popups.Length; j++)
                        Assert.Equal(j > i, shown.Contains("popup Canvas/Popups/" + popups[j]));
                }
                // With no popup left, Escape asks about interstitial 7, and NotReady#7 quits.
                Assert.Contains("[native] IsInterstitialAvailable(\"7\")", w.Logged("key Escape"));
                w.Run("ZenvirixCMS InterstitialStatus NotReady#7");
                Assert.True(Engine.HasQuit);
            }
        }

        [Fact]
        public void OtherPopupsOpenAndCloseThePrivacyPolicyOpensAndTheLevelShowsAsDigits()
        {
            using (var w = new World())
            {
                // The not-appropriate-level popup shows the passed 21 as the required level. The
                // three hide calls leave no popup after 1.1 seconds.
                w.ToMenu().Run("LevelSelectManager ShowVipMemberPopup", "LevelSelectManager ShowNotAppropriateLevelPopup 21", "LevelSelectManager ShowNoInternetConnectionPopup");
                string open = w.Show();
                Assert.Contains("popup Canvas/Popups/VipMemberPopup", open);
                Assert.Contains("NotAppropriateLevelPopup/AnimationHolder/BackgroundHolder/RequiredLevelText: \"21\"", open);
                Assert.Contains("popup Canvas/Popups/NoInternetConnectionPopup", open);
                w.Run("LevelSelectManager HideVipMemberPopup", "LevelSelectManager HideNotAppropriateLevelPopup", "LevelSelectManager CloseNoInternetConnectionPopup", "wait 1.1");
                Assert.DoesNotContain("popup", w.Show());

                // Opening the privacy policy leaves a [url] entry in the log.
                Assert.Contains("[url] https://studio.example/privacy-policy/", w.Logged("LevelSelectManager OpenPrivacyPolicyURL"));
                w.Run("LevelSelectManager ShowDownloading");
                Assert.Equal("Downloading", LevelSelectManager.levelSelectManager.downloadingAnimator.state);

                Transform digits = LevelSelectManager.levelSelectManager.levelUnlockedSpritesNumberHolder.transform;
                // Rebuilds the level digits and joins each child sprite's name from index 6 on.
                // 105 and 40 keep their zeros, and 1200 is shown as 999.
                string Digits(int level)
                {
                    w.Run("LevelSelectManager SetUnlockedLevelNumber " + level);
                    return string.Concat(Enumerable.Range(0, digits.childCount).Select(i => digits.GetChild(i).GetComponent<Image>().sprite.name.Substring(6)));
                }
                Assert.Equal("7", Digits(7));
                Assert.Equal("999", Digits(1200));
                Assert.Equal("105", Digits(105));
                Assert.Equal("40", Digits(40));
            }
        }

        [Fact]
        public void CloudsDriftLeftAndWrapAndTheParallaxFollowsTheScroll()
        {
            using (var w = new World())
            {
                // Reads the first number after ": at " in an object's shown text. Parsing with the
                // invariant culture keeps the decimal point independent of the machine's locale.
                float X(string name)
                {
                    Match at = Regex.Match(w.Show(name), ": at (-?[\\d.]+), ");
                    Assert.True(at.Success);
                    return float.Parse(at.Groups[1].Value, CultureInfo.InvariantCulture);
                }

                w.ToMenu();
                float x = X("Cloud2");
                w.Run("wait 1");
                // Cloud2 moves 35 units left per second; 95 seconds later it has wrapped back to
                // between 8200 and 8600.
                Assert.Equal(x - 35f, X("Cloud2"), 1);
                w.Run("wait 95");
                Assert.InRange(X("Cloud2"), 8200f, 8600f);

                // In the slots view a scroll of -500 must move the parallax to a smaller x.
                w.Run("LevelSelectManager SelectCasino 0", "wait 2.5");
                x = X("Paralax");
                w.Run("scroll -500", "wait 1");
                Assert.True(X("Paralax") < x);
            }
        }
    }
}
