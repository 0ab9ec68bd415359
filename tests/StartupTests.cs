/*
 * Starts the game from empty saved data and checks the defaults it writes, the splash-to-menu
 * timing, the coins kept across a restart, and the start interstitial. That last one appears only
 * when the SetStartInterstitialAvailability message arrives during the splash.
 */
using UnityEngine;
using Xunit;

namespace SlotTests
{
    public class StartupTests
    {
        [Fact]
        public void FirstRunSavesDefaultsAndTheMenuOpensAfterTheSplash()
        {
            using (var w = new World())
            {
                Assert.Equal(5000, w.SavedInt("Coins"));
                Assert.Equal(1, w.SavedInt("PlayerLevel"));
                Assert.Equal(1, w.SavedInt("SoundOn"));
                Assert.Equal(1, w.SavedInt("MusicOn"));
                Assert.Equal(15, w.SavedInt("MaxLines"));
                Assert.Equal(15, w.SavedInt("LinesPlaying"));
                Assert.Equal(3, w.SavedInt("MaxBetPerLineIndex"));

                // At 6.3 s the splash scene is still active, and 0.2 s later the menu has loaded.
                w.Run("wait 6.3");
                Assert.Equal("Splash", Engine.ActiveScene);
                w.Run("wait 0.2");
                string menu = w.Show();
                Assert.Contains("scene MainMenu", menu);
                Assert.Contains("CoinsText: \"5000\"", menu);
                Assert.Contains("LevelText: \"1\"", menu);
                Assert.Contains("LoadingCanvas", menu);
                // The loading canvas is still up on arrival and gone 1.1 s later.
                w.Run("wait 1.1");
                Assert.DoesNotContain("LoadingCanvas", w.Show());
            }
        }

        [Fact]
        public void ALaterStartRestoresTheSavedCoins()
        {
            using (var w = new World())
            {
                w.ToLevel().Run("GameplayManager BetButton", "wait 6");
                int coins = w.SavedInt("Coins");
                Assert.NotEqual(5000, coins);
                // Restart keeps the saved values, so the menu shows the coins left after the spin.
                w.Restart();
                w.ToMenu();
                Assert.Contains("CoinsText: \"" + coins + "\"", w.Show());
            }
        }

        [Fact]
        public void AReadyStartInterstitialIsShownInsteadOfHidingTheLoadingHolder()
        {
            using (var w = new World())
            {
                // The availability message at 1 s leads to a native call with the same argument,
                // and the loading holder stays up.
                string log = w.Logged("wait 1", "ZenvirixCMS SetStartInterstitialAvailability 9", "wait 3");
                Assert.Contains("[native] ShowStartInterstitial(\"9\")", log);
                Assert.Contains("ZenvirixLoadingHolder", w.Show());
            }
            using (var w = new World())
            {
                // Without the message, no native call is made, and the holder is hidden by 4 s.
                Assert.DoesNotContain("ShowStartInterstitial", w.Logged("wait 4"));
                Assert.DoesNotContain("ZenvirixLoadingHolder", w.Show());
            }
        }
    }
}
