/*
 * Drives a level of a World through its free-coins timer, link and video rewards, popups, sound
 * switches, the way back to the menu and experience levels. Each test checks the text, saved
 * values and native calls the game produces. Starting saved values, such as a countdown left at
 * quit with an exit time of now, are passed in when a World is built. Pausing with ExitTime moved
 * back stands for time spent in the background. Expected experience thresholds come from the same
 * game data the game loads.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SlotPlayer;
using UnityEngine;
using Xunit;

namespace SlotTests
{
    public class LevelTests
    {
        /// <summary>
        /// 14400 s, the full free-coins wait, shown as 04:00:00 after a collect.
        /// </summary>
        const int FourHours = 4 * 3600;

        // A previous run that quit with this many seconds of the free-coins wait left, just now.
        static Dictionary<string, object> SavedWait(int secondsLeft, bool vip = false)
        {
            // ExitTime holds DateTime.ToBinary as a string, the same form the pause test writes,
            // so almost no time has passed since the saved quit.
            var saved = new Dictionary<string, object>
            {
                { "Coins", 5000 },
                { "ExitTime", DateTime.Now.ToBinary().ToString() },
                { "TimeLeftForCoinsReward", secondsLeft }
            };
            // IzVIP is saved only when asked for; the VIP case restarts the wait at two hours, as
            // the 02:00:00 check shows.
            if (vip) saved["IzVIP"] = 1;
            return saved;
        }

        // The level's free-coins countdown (hh:mm:ss) in seconds.
        static int SecondsLeft(World w)
        {
            // The hours group takes any number of digits; for "03:59:48" the result is 3*3600 +
            // 59*60 + 48 = 14388.
            Match m = Regex.Match(w.Show("FreeCoinsHolder"), "CountDownText: \"(\\d+):(\\d\\d):(\\d\\d)\"");
            Assert.True(m.Success);
            return int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value);
        }

        [Fact]
        public void FreeCoinsTimerRunsDownAndCollectPaysAndStartsAgain()
        {
            using (var w = new World(1, null, SavedWait(20)))
            {
                w.ToLevel();
                int left = SecondsLeft(w);
                // Reaching the level uses part of the 20 s, leaving 5 to 7.
                Assert.InRange(left, 5, 7);
                // Collecting before the wait ends pays nothing and leaves the countdown running:
                // two seconds later it is exactly 2 lower and the coins are still 5000.
                w.Run("GameplayManager CollectCoinsReward", "wait 2");
                Assert.Equal(left - 2, SecondsLeft(w));
                Assert.Contains("CoinsText: \"5000\"", w.Show());

                // Waiting out the remaining seconds makes the reward claimable. A collect then
                // pays 1000 (5000 to 6000), starts a full four-hour wait and saves the coins.
                w.Run("wait " + left);
                Assert.Contains("ClaimTokens: <Claim>", w.Show("FreeCoinsHolder"));
                w.Run("GameplayManager CollectCoinsReward");
                string shown = w.Show();
                Assert.Contains("CoinsText: \"6000\"", shown);
                Assert.Contains("CountDownText: \"04:00:00\"", shown);
                Assert.Contains("ClaimTokens: <ClaimCoins>", shown);
                Assert.Equal(6000, w.SavedInt("Coins"));

                // A second collect ten seconds later pays nothing; the countdown shows four hours
                // less about 10 s, with a second either way for rounding.
                w.Run("wait 10", "GameplayManager CollectCoinsReward");
                Assert.InRange(SecondsLeft(w), FourHours - 11, FourHours - 9);
                Assert.Equal(6000, w.SavedInt("Coins"));
            }
            using (var w = new World(1, null, SavedWait(0, vip: true)))
            {
                // A VIP collect with no wait left pays the same 1000 but restarts the wait at two
                // hours.
                w.ToLevel().Run("GameplayManager CollectCoinsReward");
                Assert.Contains("CountDownText: \"02:00:00\"", w.Show());
                Assert.Equal(6000, w.SavedInt("Coins"));
            }
            // The wait runs out during play: the reward still waits after quitting.
            using (var w = new World(1, null, SavedWait(20)))
            {
                // Ten seconds is more than the 5 to 7 left, so the countdown reaches zero during
                // play.
                w.ToLevel().Run("wait 10");
                Assert.Contains("CountDownText: \"00:00:00\"", w.Show("FreeCoinsHolder"));
                // Quitting with the reward ready logs a notification call with "0" as its first
                // argument.
                Assert.Contains("[native] SendNotification(\"0\"", w.Logged("quit"));
                w.Restart();
                w.ToLevel();
                // The ready state survives a restart and still pays once.
                Assert.Contains("ClaimTokens: <Claim>", w.Show("FreeCoinsHolder"));
                w.Run("GameplayManager CollectCoinsReward");
                Assert.Equal(6000, w.SavedInt("Coins"));
            }
        }

        [Fact]
        public void TheFirstRunsCountdownRunsAndSurvivesPausingAndQuitting()
        {
            using (var w = new World())
            {
                // A fresh World starts a full wait, and the level shows it 12 to 15 s in.
                w.ToLevel();
                int left = SecondsLeft(w);
                Assert.InRange(left, FourHours - 15, FourHours - 12);
                w.Run("wait 5");
                Assert.Equal(left - 5, SecondsLeft(w));

                // An hour in the background.
                w.Run("pause");
                // Moving the saved exit time an hour back while paused makes the game count the
                // pause as an hour away.
                PlayerPrefs.SetString("ExitTime", DateTime.Now.AddHours(-1).ToBinary().ToString());
                w.Run("resume", "wait 1.1");
                int before = left - 5;
                left = SecondsLeft(w);
                // The countdown drops by 3600 plus up to 2 s of waiting and rounding.
                Assert.InRange(left, before - 3602, before - 3600);

                w.Restart();
                // The remaining time is saved on quitting, within one second of what was shown.
                Assert.InRange(w.SavedInt("TimeLeftForCoinsReward"), left - 1, left);
                w.ToLevel();
                // After the restart the level again shows 12 to 15 s less, as reaching it did in
                // the first run.
                Assert.InRange(SecondsLeft(w), left - 15, left - 12);
            }
            // Five hours in the background: the reward is ready, and still is after quitting.
            using (var w = new World())
            {
                w.ToLevel().Run("pause");
                // Five hours back exceeds the four-hour wait, so the countdown is over on resume.
                PlayerPrefs.SetString("ExitTime", DateTime.Now.AddHours(-5).ToBinary().ToString());
                w.Run("resume", "wait 1");
                w.Restart();
                w.ToLevel();
                Assert.Contains("ClaimTokens: <Claim>", w.Show("FreeCoinsHolder"));
            }
        }

        [Fact]
        public void FreeCoinsLinksOpenTheirAddressesAndPayOnce()
        {
            using (var w = new World(1, null, new Dictionary<string, object> { { "Coins", 100 } }))
            {
                w.ToLevel();
                // links holds the GameplayManager commands and buttons the popup's button names,
                // in the same order; only the first name differs from its command.
                string[] links = { "VisitWebPage", "FollowUsOnFacebook", "VisitOurStorePage" };
                string[] buttons = { "VisitPageButton", "FollowUsOnFacebook", "VisitOurStorePage" };
                var opened = new HashSet<string>();
                for (int i = 0; i < 3; i++)
                {
                    w.Run("GameplayManager OpenFreeCoinsPopup");
                    string popup = w.Show("FreeCoinsPopup");
                    // Only unused links show: in round i the first i buttons are gone. Round 1,
                    // for example, lacks VisitPageButton but shows the other two.
                    for (int k = 0; k < 3; k++) Assert.Equal(k >= i, popup.Contains(buttons[k]));

                    // Each link logs exactly one https address, and every address must differ from
                    // those before it.
                    MatchCollection urls = Regex.Matches(w.Logged("GameplayManager " + links[i]), @"\[url\] (https://\S+)");
                    Assert.Single(urls);
                    Assert.True(opened.Add(urls[0].Groups[1].Value));
                    // Each link pays 3000 at once and saves it, giving 3100, 6100 and 9100 after
                    // rounds 0, 1 and 2.
                    int coins = 100 + 3000 * (i + 1);
                    Assert.Equal(coins, w.SavedInt("Coins"));
                    // The +3000 animation shows after 0.5 s; 2.5 s later the coins text has caught
                    // up and the popup has closed.
                    w.Run("wait 0.5");
                    Assert.Contains("Text: \"+3000\"", w.Show("WatchVideoReward"));
                    w.Run("wait 2.5");
                    Assert.Contains("CoinsText: \"" + coins + "\"", w.Show());
                    Assert.DoesNotContain("FreeCoinsPopup", w.Show());
                }
                Assert.Contains("https://games.example/", opened);

                // Used links are saved: after a restart the popup shows only its background and
                // the balance is still 9100.
                w.Restart();
                w.ToLevel().Run("GameplayManager OpenFreeCoinsPopup");
                string again = w.Show("FreeCoinsPopup");
                Assert.Contains("free_coins_background", again);
                foreach (string button in buttons) Assert.DoesNotContain(button, again);
                Assert.Contains("CoinsText: \"9100\"", w.Show());
            }
        }

        [Fact]
        public void AVideoInALevelPaysFiveHundred()
        {
            using (var w = new World())
            {
                // The web page's reward leaves "+3000" on the reward animation.
                w.ToLevel().Run("GameplayManager OpenFreeCoinsPopup", "GameplayManager VisitWebPage", "wait 3.2");
                // Asking for a video queries native availability. The answer comes back as a
                // VideoRewardStatus message, here NotReady, which opens the not-available popup.
                Assert.Contains("[native] IsVideoRewardAvailable(\"6\")", w.Logged("GameplayManager WatchVideoPlusClicked"));
                w.Run("ZenvirixCMS VideoRewardStatus NotReady#6");
                Assert.Contains("popup Canvas/Popups/VideoNotAvailablePopup", w.Show());
                // Closing that popup and asking again with a Ready answer opens the watch popup in
                // its place.
                w.Run("GameplayManager CloseVideoNotAvailablePopup", "wait 0.6",
                    "GameplayManager WatchVideoPlusClicked", "ZenvirixCMS VideoRewardStatus Ready#6");
                string shown = w.Show();
                Assert.Contains("popup Canvas/Popups/WatchVideoPopup", shown);
                Assert.DoesNotContain("VideoNotAvailablePopup", shown);

                // Watching calls the native player. The Reward message pays 500 and saves it at
                // once, while the shown coins update only after the 2 s animation.
                Assert.Contains("[native] ShowVideoReward(\"6\")", w.Logged("GameplayManager WatchVideo"));
                w.Run("ZenvirixCMS VideoRewardStatus Reward#6", "wait 1");
                shown = w.Show();
                Assert.Contains("Canvas/WatchVideoReward: <Reward>", shown);
                Assert.Contains("Canvas/WatchVideoReward/CoinsImage/Text: \"+500\"", shown);
                Assert.DoesNotContain("WatchVideoPopup", shown);
                // 8500 is the fresh balance plus 3000 from the web page and 500 from the video, so
                // the fresh World starts at 5000.
                Assert.Equal(8500, w.SavedInt("Coins"));
                w.Run("wait 2");
                Assert.Contains("CoinsText: \"8500\"", w.Show());
            }
        }

        [Fact]
        public void PaytableAndAchievementsOpenAndCloseInALevel()
        {
            // WinAchievement0 saved as 1 unlocks the first win achievement, so Win1 has no locked
            // shadow while Win2 still does.
            using (var w = new World(1, null, new Dictionary<string, object> { { "WinAchievement0", 1 } }))
            {
                w.ToLevel().Run("GameplayManager ShowPaytablePopup");
                string table = w.Show("PaytablePopup");
                // Symbols 11 and 13 show the wild and lucky spin images; closing takes about a
                // second, hence the 1.1 s waits.
                Assert.Contains("Symbol1: [symbol_1]", table);
                Assert.Contains("Symbol11: [wild]", table);
                Assert.Contains("Symbol13: [lucky_spin]", table);
                w.Run("GameplayManager HidePaytablePopup", "wait 1.1");
                Assert.DoesNotContain("PaytablePopup", w.Show());

                w.Run("GameplayManager ShowAchievementsPopup");
                string list = w.Show("AchievementsPopup");
                Assert.Contains("popup Canvas/Popups/AchievementsPopup", list);
                Assert.DoesNotContain("Win1/Shadow", list);
                Assert.Contains("Win2/Shadow: [locked]", list);
                // No entry named Special appears in the achievement list shown in a level.
                Assert.DoesNotContain("Special", list);
                w.Run("GameplayManager HideAchievementsPopup", "wait 1.1");
                Assert.DoesNotContain("AchievementsPopup", w.Show());
            }
        }

        [Fact]
        public void SoundAndMusicSwitchOffInALevelAndPlayingEffectsStop()
        {
            using (var w = new World())
            {
                w.ToLevel().Run("GameplayManager PlayButtonSound");
                Assert.Contains("ButtonClick: playing", w.Show("SoundManager"));
                // Switching sound off stops effects already playing but not the music, and saves
                // SoundOn as 0; later effects stay silent.
                w.Run("GameplayManager ToggleSound");
                string sounds = w.Show("SoundManager");
                Assert.DoesNotContain("ButtonClick: playing", sounds);
                Assert.Contains("SpinningMusic: playing", sounds);
                Assert.Contains("SoundButton/Off: [sound_off]", w.Show());
                Assert.Equal(0, w.SavedInt("SoundOn"));
                w.Run("GameplayManager PlayButtonSound");
                Assert.DoesNotContain("ButtonClick: playing", w.Show("SoundManager"));

                // Music stops a moment after its switch, hence the 0.1 s wait, and MusicOn is
                // saved as 0.
                w.Run("GameplayManager ToggleMusic", "wait 0.1");
                Assert.DoesNotContain("SpinningMusic: playing", w.Show("SoundManager"));
                Assert.Contains("MusicButton/Off: [music_off]", w.Show());
                Assert.Equal(0, w.SavedInt("MusicOn"));

                // Switching both back on restarts the music, clears every Off icon and saves both
                // values as 1.
                w.Run("GameplayManager ToggleMusic", "GameplayManager ToggleSound", "wait 0.1");
                Assert.Contains("SpinningMusic: playing", w.Show("SoundManager"));
                Assert.DoesNotContain("/Off:", w.Show("SettingsMenu"));
                Assert.Equal(1, w.SavedInt("SoundOn"));
                Assert.Equal(1, w.SavedInt("MusicOn"));
            }
        }

        [Fact]
        public void EscapeInALevelClosesTheTopmostPopup()
        {
            using (var w = new World())
            {
                // Stacks three popups: paytable, then free coins, then the watch-video popup on
                // top once the video is Ready.
                w.ToLevel().Run("GameplayManager ShowPaytablePopup", "GameplayManager OpenFreeCoinsPopup",
                    "GameplayManager WatchVideoPlusClicked", "ZenvirixCMS VideoRewardStatus Ready#6");
                string[] popups = { "WatchVideoPopup", "FreeCoinsPopup", "PaytablePopup" };
                for (int i = 0; i < 3; i++)
                {
                    w.Run("key Escape", "wait 1.1");
                    string shown = w.Show();
                    // After press i only popups with a higher index remain: the first press closes
                    // WatchVideoPopup, the second FreeCoinsPopup and the last PaytablePopup.
                    for (int k = 0; k < 3; k++) Assert.Equal(k > i, shown.Contains("popup Canvas/Popups/" + popups[k]));
                }
                // Escape with popups open closes them and does not leave the level.
                Assert.Equal("Level1", Engine.ActiveScene);
            }
        }

        [Fact]
        public void BackGoesToTheMenuThroughTheLoadingOverlayAndTheExitInterstitial()
        {
            using (var w = new World())
            {
                // A Reward message pays for a video, then a bet starts a spin.
                w.ToLevel().Run("ZenvirixCMS VideoRewardStatus Reward#6", "wait 3", "GameplayManager BetButton");
                // Back pressed right after the bet does not leave: no interstitial is logged and
                // the level stays loaded.
                Assert.DoesNotContain("ShowInterstitial", w.Logged("GameplayManager BackToSlotSelect", "wait 3"));
                Assert.Equal("Level1", Engine.ActiveScene);
                w.Run("wait 5");
                // Read five seconds later, to compare with the balance the menu shows.
                int coins = w.SavedInt("Coins");

                // Two back presses show the loading overlay, yet the next half second logs a
                // single interstitial call with "4".
                w.Run("GameplayManager BackToSlotSelect", "GameplayManager BackToSlotSelect");
                Assert.Contains("<ShowLoading>", w.Show("LoadingHolder"));
                string log = w.Logged("wait 0.5");
                Assert.Single(Regex.Matches(log, Regex.Escape("[native] ShowInterstitial(\"4\")")));
                // The level stays loaded behind the overlay with its music already stopped; the
                // menu arrives about 2.1 s later.
                Assert.Equal("Level1", Engine.ActiveScene);
                Assert.DoesNotContain("SpinningMusic: playing", w.Show("SoundManager"));

                w.Run("wait 2.1");
                Assert.Equal("MainMenu", Engine.ActiveScene);
                string menu = w.Show();
                // In the menu the loading animation is still up while it hides, with the level's
                // coins carried over. About 1.2 s later the holder is gone and the menu music
                // plays.
                Assert.Contains("LoadingHolder/AnimationHolder: [loading]", menu);
                Assert.Contains("<HideLoading>", w.Show("LoadingHolder"));
                Assert.Contains("CoinsText: \"" + coins + "\"", menu);
                Assert.DoesNotContain("LoadingCanvas", menu);
                w.Run("wait 1.2");
                Assert.DoesNotContain("LoadingHolder", w.Show());
                Assert.Contains("SlotSelectMusic: playing", w.Show("SoundManager"));
            }
        }

        [Fact]
        public void ExperienceThresholdsComeFromTheTableAndPastItFromItsLastEntry()
        {
            using (var w = new World())
            {
                w.ToLevel();
                PlayerLevelingManager p = PlayerLevelingManager.playerLevelingManager;
                var table = GlobalVariables.globalVariables.configSO.levelPrefs;
                // A new player is level 1 with thresholds 0 and table[1].experience, so table
                // entry n is the total needed to reach level n + 1.
                Assert.Equal(0, PlayerLevelingManager.previousLevelExperienceRequired);
                Assert.Equal(table[1].experience, PlayerLevelingManager.nextLevelExperienceRequired);
                // One point short does not level up, but the next point does. LevelUp then saves
                // level 2 and moves both thresholds one entry on.
                p.AddExperience(table[1].experience - 1);
                Assert.False(p.CheckForLevelUp());
                p.AddExperience(1);
                Assert.True(p.CheckForLevelUp());
                p.LevelUp();
                Assert.Equal(2, w.SavedInt("PlayerLevel"));
                Assert.Equal(table[1].experience, PlayerLevelingManager.previousLevelExperienceRequired);
                Assert.Equal(table[2].experience, PlayerLevelingManager.nextLevelExperienceRequired);
            }
            // Saved at level 5, a quarter of the way through it: the bar shows it.
            var data = GameData.Load(GameData.DefaultPath).config.levelPrefs;
            // Level 5 spans data[4] to data[5]. With 1000 and 2000, for example, the quarter is
            // 1250 and the bar fills 0.25.
            int quarter = data[4].experience + (data[5].experience - data[4].experience) / 4;
            using (var w = new World(1, null, new Dictionary<string, object> { { "PlayerLevel", 5 }, { "PlayerExperience", quarter } }))
            {
                w.ToLevel();
                Assert.Contains("ExperienceBar: [experience_bar] fill 0.25", w.Show("LevelHolder"));
                Assert.Contains("LevelText: \"5\"", w.Show("LevelHolder"));
            }
            // Past the table each level needs half the last entry more than the one before, from the
            // last entry on; a spin levels up past it.
            int last = data[data.Length - 1].experience;
            // Each triple is a level, its previous threshold and its next threshold, as multiples
            // of the last entry. With last = 100000, level data.Length spans 100000 to 150000.
            // Fifty levels on, 1 + 50 * 0.5 = 26, so it spans 2600000 to 2650000.
            foreach (var (level, previous, next) in new[] { (data.Length, 1f, 1.5f), (data.Length + 50, 26f, 26.5f) })
            {
                // Saved one point short of the next threshold. The thresholds are checked before
                // the level is entered, so they are already set once the World is built.
                using (var w = new World(1, null, new Dictionary<string, object> { { "PlayerLevel", level }, { "PlayerExperience", (int)(last * next) - 1 } }))
                {
                    Assert.Equal((int)(last * previous), PlayerLevelingManager.previousLevelExperienceRequired);
                    Assert.Equal((int)(last * next), PlayerLevelingManager.nextLevelExperienceRequired);
                    // One bet's experience is enough to cross the threshold, raising the shown and
                    // saved level by one.
                    w.ToLevel().Run("GameplayManager BetButton", "wait 5");
                    Assert.Contains("LevelText: \"" + (level + 1) + "\"", w.Show("LevelHolder"));
                    Assert.Equal(level + 1, w.SavedInt("PlayerLevel"));
                }
            }
        }
    }
}
