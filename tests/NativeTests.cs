/*
 * Checks the bridge between the game and the native side through ZenvirixCMS. It covers messages
 * arriving as if from the activity, outward calls, and the free-coins reminder around pause,
 * resume, quit and start. Outward calls show in the log as [native] entries and handler text as
 * [log] entries. So most tests compare Logged output, the log of just the given commands, with
 * exact strings, and some also read static flags on ZenvirixCMS, CoinsManager and GameplayManager.
 */
using UnityEngine;
using Xunit;

namespace SlotTests
{
    public class NativeTests
    {
        /// <summary>
        /// Remind is the expected scheduling entry, with {0} for seconds. Reminder fills it, so the
        /// logged seconds must equal CoinsManager.secondsLeftForNextCoinsReward read before the
        /// call.
        /// </summary>
        const string Remind = "[native] SendNotification(\"{0}\", \"Free coins are waiting for you to claim.\", 112233101)";
        const string Cancel = "[native] CancelNotification(112233101)";

        static string Reminder(int seconds)
        {
            return string.Format(Remind, seconds);
        }

        [Fact]
        public void MessagesFromTheActivityAreAnsweredInTheMenu()
        {
            using (var w = new World())
            {
                w.ToMenu();
                // In the menu a Ready#4 interstitial is shown at once and a Ready#6 video opens
                // the watch popup. The unknown banner status Maybe logs the error text.
                string log = w.Logged("ZenvirixCMS OnCMSReady true", "ZenvirixCMS InterstitialStatus Ready#4",
                    "ZenvirixCMS VideoRewardStatus Ready#6", "ZenvirixCMS BannerStatus Maybe");
                Assert.Contains("[log] CMS je inicijalizovan :)", log);
                Assert.Contains("[native] ShowInterstitial(\"4\")", log);
                Assert.Contains("[log] GRESKA. Lose prosledjena poruka f-ji BannerStatus", log);
                Assert.Contains("popup Canvas/Popups/WatchVideoPopup", w.Show());
            }
        }

        [Fact]
        public void TappedCallsReachTheActivityWithTheirArguments()
        {
            using (var w = new World())
            {
                // Each command forwards its arguments in order to one native call. FlurryEvent
                // joins its words with #, so Spin Bet 15 becomes Spin#Bet#15. The \r removal keeps
                // the match independent of line endings.
                string log = w.Logged("ZenvirixCMS ShowBanner 1", "ZenvirixCMS HideBanner", "ZenvirixCMS IsInterstitialAvailable 4",
                    "ZenvirixCMS ShowVideoReward 6", "ZenvirixCMS ShowStickeeAds 2", "ZenvirixCMS CMSLoadingStarted",
                    "ZenvirixCMS GetValueFromServer 10 83", "ZenvirixCMS FlurryEvent Spin Bet 15");
                Assert.Contains("[native] ShowBanner(\"1\")\n[native] HideBanner()\n[native] IsInterstitialAvailable(\"4\")\n"
                    + "[native] ShowVideoReward(\"6\")\n[native] ShowStickeeAds(\"2\")\n[native] CMSLoadingStarted()\n"
                    + "[native] getValueFromServer(\"10\", \"83\")\n[native] FlurryEvent(\"Spin#Bet#15\")", log.Replace("\r", ""));
            }
        }

        [Fact]
        public void PauseSchedulesTheFreeCoinsReminderAndResumeCancelsIt()
        {
            using (var w = new World())
            {
                // Thirty seconds in, the coins countdown is partly run down. Pause must schedule
                // the reminder with exactly the seconds left and not cancel it, and resume must
                // cancel it and not schedule.
                w.ToMenu().Run("wait 30");
                int left = CoinsManager.secondsLeftForNextCoinsReward;
                Assert.True(left > 0 && left < CoinsManager.timeForOneCoinsReward);
                string paused = w.Logged("pause");
                Assert.Contains(Reminder(left), paused);
                Assert.DoesNotContain(Cancel, paused);
                string resumed = w.Logged("resume");
                Assert.Contains(Cancel, resumed);
                Assert.DoesNotContain("SendNotification", resumed);
            }
        }

        [Fact]
        public void TheReminderIsScheduledOnQuitAndCancelledAtStart()
        {
            using (var w = new World())
            {
                // A fresh World has already cancelled the reminder. Quitting from a level
                // schedules it with the seconds left. After Restart, the log from the last Splash
                // scene on must cancel it without scheduling.
                Assert.Contains(Cancel, w.Log);
                w.ToLevel().Run("wait 20");
                int left = CoinsManager.secondsLeftForNextCoinsReward;
                Assert.Contains(Reminder(left), w.Logged("quit"));
                w.Restart();
                string start = w.Log.Substring(w.Log.LastIndexOf("[scene] Splash"));
                Assert.Contains(Cancel, start);
                Assert.DoesNotContain("SendNotification", start);
            }
        }

        [Fact]
        public void LoggingHandlersTellEachCaseAndMalformedInput()
        {
            using (var w = new World())
            {
                // OnCMSReady true and false set CMSinitialized; another word logs an error and
                // leaves it false. BannerStatus NotReady and Ready set bannerReady.
                string log = w.Logged("ZenvirixCMS OnCMSReady true");
                Assert.True(ZenvirixCMS.CMSinitialized);
                log += w.Logged("ZenvirixCMS OnCMSReady false");
                Assert.False(ZenvirixCMS.CMSinitialized);
                log += w.Logged("ZenvirixCMS OnCMSReady yes", "ZenvirixCMS BannerStatus NotReady");
                Assert.False(ZenvirixCMS.bannerReady);
                log += w.Logged("ZenvirixCMS BannerStatus Ready");
                Assert.True(ZenvirixCMS.bannerReady);
                // ReturnedValueFromServer takes value#option#field. Here 10 and 83 are read, a
                // wrong field or option logs its own error, and a missing part logs an
                // IndexOutOfRangeException entry. ADstatus and StickeeStatus log Ready and
                // NotReady per ID, and a ready sticker ad is shown at once.
                log += w.Logged("ZenvirixCMS ReturnedValueFromServer 42#10#83", "ZenvirixCMS ReturnedValueFromServer 42#10#84",
                    "ZenvirixCMS ReturnedValueFromServer 42#11#83", "ZenvirixCMS ReturnedValueFromServer 42#10",
                    "ZenvirixCMS ADstatus Ready#1", "ZenvirixCMS ADstatus NotReady#1", "ZenvirixCMS ADstatus Gone#1", "ZenvirixCMS ADstatus Ready",
                    "ZenvirixCMS StickeeStatus Ready#3", "ZenvirixCMS StickeeStatus NotReady#3", "ZenvirixCMS StickeeStatus Gone#3",
                    "ZenvirixCMS StickeeStatus Ready", "ZenvirixCMS CurrentTime 2024-05-01 10:00");
                string[] expected = {
                    "CMS je inicijalizovan :)", "Doslo je do greske, CMS jos uvek nije inicijalizovan!",
                    "GRESKA. Lose prosledjena poruka f-ji OnCMSReady", "BANNER UNAVAILABLE", "BANNER READY",
                    "Procitana vrednost sa servera je: 42 , za optionID: 10 , za fieldID: 83",
                    "GRESKA. Lose prosledjena field_ID f-ji ReturnedValueFromServer iz Native dela",
                    "GRESKA. Lose prosledjena option_ID f-ji ReturnedValueFromServer iz Native dela",
                    "[exception] IndexOutOfRangeException",
                    "Reklama sa ID: 1 je spremna", "Reklama sa ID: 1 nije spremna", "GRESKA. Lose prosledjena poruka f-ji ADstatus",
                    "[exception] IndexOutOfRangeException",
                    "StickeeAd sa ID-jem: 3 je dostupan", "[native] ShowStickeeAds(\"3\")", "StickeeAd sa ID-jem: 3 nije dostupan",
                    "GRESKA. Lose prosledjena poruka f-ji InterstitialStatus", "[exception] IndexOutOfRangeException",
                    "Trenutno vreme na serveru je: 2024-05-01 10:00" };
                // Each text is searched only after the end of the previous match, so the entries
                // must appear in this order, not merely somewhere.
                int at = 0;
                foreach (string text in expected)
                {
                    int found = log.IndexOf(text, at);
                    Assert.True(found >= 0, "missing in order: " + text);
                    at = found + text.Length;
                }
                // One ShowStickeeAds splits the log into two parts, so only Ready#3 may show a
                // sticker ad.
                Assert.Equal(1, log.Split("ShowStickeeAds").Length - 1);
            }
        }

        [Fact]
        public void VideoRewardStatusOpensThePopupsAndPaysInTheMenuAndInALevel()
        {
            using (var w = new World())
            {
                w.ToMenu();
                // Started and Ended only log, and Skipped#6 and Ready#7 log errors. A message
                // without # logs an exception entry, and none of these opens a popup.
                string log = w.Logged("ZenvirixCMS VideoRewardStatus Started#6", "ZenvirixCMS VideoRewardStatus Ended#6",
                    "ZenvirixCMS VideoRewardStatus Skipped#6", "ZenvirixCMS VideoRewardStatus Ready#7", "ZenvirixCMS VideoRewardStatus Ready");
                Assert.Contains("VIDEO AD STARTED", log);
                Assert.Contains("VIDEO AD ENDED", log);
                Assert.Contains("Losa poruka prosledjena VideoADAlert-u za ID: 6", log);
                Assert.Contains("Lose prosledjen ID 7 VideoADAlert-u", log);
                Assert.Contains("[exception] IndexOutOfRangeException", log);
                Assert.DoesNotContain("popup", w.Show());
                // In the menu NotReady#6 opens the not-available popup and Reward#6 pays 500,
                // giving 5500.
                w.Run("ZenvirixCMS VideoRewardStatus NotReady#6");
                Assert.Contains("popup Canvas/Popups/VideoNotAvailablePopup", w.Show());
                w.Run("ZenvirixCMS VideoRewardStatus Reward#6", "wait 3");
                Assert.Equal(5500, w.SavedInt("Coins"));
                Assert.Contains("CoinsText: \"5500\"", w.Show());

                // In Level1 Ready#6 opens the watch popup and NotReady#6 the not-available one.
                // Reward#6 pays another 500, shown as +500. Three seconds later the coins text
                // reads 6000 and the watch popup is closed.
                w.Run("LevelSelectManager SelectCasino 0", "wait 2.5", "Slot1 SlotSelected", "wait 4", "ZenvirixCMS VideoRewardStatus Ready#6");
                Assert.Contains("popup Canvas/Popups/WatchVideoPopup", w.Show());
                w.Run("ZenvirixCMS VideoRewardStatus NotReady#6", "ZenvirixCMS VideoRewardStatus Reward#6", "wait 0.5");
                string shown = w.Show();
                Assert.Contains("popup Canvas/Popups/VideoNotAvailablePopup", shown);
                Assert.Contains("WatchVideoReward/CoinsImage/Text: \"+500\"", shown);
                Assert.Equal(6000, w.SavedInt("Coins"));
                w.Run("wait 3");
                Assert.Contains("CoinsText: \"6000\"", w.Show());
                Assert.DoesNotContain("WatchVideoPopup", w.Show());
            }
        }

        [Fact]
        public void InterstitialStatusShowsQuitsOrHidesTheWaitingHolder()
        {
            using (var w = new World())
            {
                w.ToMenu();
                // In the menu Ready#5 only marks the interstitial ready. The holder is set active
                // by hand so Closed#5 can be seen hiding it and clearing the flag.
                GameObject menuHolder = LevelSelectManager.levelSelectManager.interstitialAnimationHolder;
                Assert.DoesNotContain("ShowInterstitial", w.Logged("ZenvirixCMS InterstitialStatus Ready#5"));
                Assert.True(ZenvirixCMS.Instance.interstitialReady);
                menuHolder.SetActive(true);
                Assert.Contains("InterstitialAnimationHolder", w.Show());
                w.Run("ZenvirixCMS InterstitialStatus Closed#5");
                Assert.DoesNotContain("InterstitialAnimationHolder", w.Show());
                Assert.False(ZenvirixCMS.Instance.interstitialReady);
                Assert.Contains("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus", w.Logged("ZenvirixCMS InterstitialStatus Shown#5"));
                Assert.Contains("[exception] IndexOutOfRangeException", w.Logged("ZenvirixCMS InterstitialStatus Closed"));

                w.Run("LevelSelectManager SelectCasino 0", "wait 2.5", "Slot1 SlotSelected", "wait 4");
                // In a level Ready#5 shows the interstitial. Once the bet button has started a
                // spin and canSpin is false, Ready#5 only logs availability.
                Assert.Contains("[native] ShowInterstitial(\"5\")", w.Logged("ZenvirixCMS InterstitialStatus Ready#5"));
                w.Run("GameplayManager BetButton");
                Assert.False(GameplayManager.Instance.canSpin);
                string spinning = w.Logged("ZenvirixCMS InterstitialStatus Ready#5");
                Assert.DoesNotContain("ShowInterstitial", spinning);
                Assert.Contains("Interstitial sa ID-jem: 5 je dostupan", spinning);
                w.Run("wait 5");
                // NotReady#4 hides the level's waiting holder without quitting, while NotReady#7
                // sends the reminder and quits.
                GameplayManager.Instance.interstitialAnimationHolder.SetActive(true);
                string notReady = w.Logged("ZenvirixCMS InterstitialStatus NotReady#4");
                Assert.Contains("Interstitial sa ID-jem: 4 nije dostupan", notReady);
                Assert.DoesNotContain("InterstitialAnimationHolder", w.Show());
                Assert.False(Engine.HasQuit);
                Assert.Contains("SendNotification", w.Logged("ZenvirixCMS InterstitialStatus NotReady#7"));
                Assert.True(Engine.HasQuit);
            }
        }

        [Fact]
        public void StartInterstitialAvailabilityTakesOnlyAPositiveId()
        {
            using (var w = new World())
            {
                // A positive id sets startInterstitialReady and START_INTERSTITIAL_ID. A
                // non-number logs FormatException and keeps the flag, and 0 clears the flag but
                // leaves the id at 9. Within the next three seconds no start interstitial or
                // loading holder appears.
                w.Run("wait 1", "ZenvirixCMS SetStartInterstitialAvailability 9");
                Assert.DoesNotContain("ShowInterstitial", w.Logged("ZenvirixCMS InterstitialStatus Ready#9"));
                Assert.Contains("[exception] FormatException", w.Logged("ZenvirixCMS SetStartInterstitialAvailability soon"));
                Assert.True(ZenvirixCMS.startInterstitialReady);
                w.Run("ZenvirixCMS SetStartInterstitialAvailability 0");
                Assert.False(ZenvirixCMS.startInterstitialReady);
                Assert.Equal(9, ZenvirixCMS.START_INTERSTITIAL_ID);
                Assert.DoesNotContain("ShowStartInterstitial", w.Logged("wait 3"));
                Assert.DoesNotContain("ZenvirixLoadingHolder", w.Show());
            }
        }

        [Fact]
        public void ServerValueByButtonNeedsBothIdsSetFirst()
        {
            using (var w = new World())
            {
                // Asking before both ids are set logs the contact error, once with neither id and
                // once with only option 10. After field 83 is set, the native call goes out with
                // both ids.
                string log = w.Logged("ZenvirixCMS GetValueFromServerByButton", "ZenvirixCMS SetOptionIDByButton 10",
                    "ZenvirixCMS GetValueFromServerByButton");
                Assert.Equal(2, log.Split("Error Contacting Android!").Length - 1);
                Assert.DoesNotContain("getValueFromServer", log);
                log = w.Logged("ZenvirixCMS SetFieldIDByButton 83", "ZenvirixCMS GetValueFromServerByButton");
                Assert.Contains("[native] getValueFromServer(\"10\", \"83\")", log);
                Assert.DoesNotContain("Error Contacting Android!", log);
            }
        }
    }
}
