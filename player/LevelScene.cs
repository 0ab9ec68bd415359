/*
 * Builds one slot level's scene from GameData. A Canvas holds the gameplay menu with five reel
 * columns, 27 pay lines and their buttons, the casino interface, settings, popups, and the card
 * and wheel mini-games. A GameplayManager has its fields wired to all of them. Reel strips come
 * from the level's entry in levels, cloned so the game can change them, and the achievement
 * tooltips come from the config. Along the way it registers watched animators and VisibleWhen
 * rules, so the printed scene shows what a player would see rather than every built object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SlotPlayer
{
    public static partial class Scenes
    {
        /// <summary>
        /// Thirteen symbol names. Their order sets both each sprite's index in slotMachineSprites
        /// and the paytable's SymbolN numbering.
        /// </summary>
        static readonly string[] symbolNames =
        {
            "symbol_1", "symbol_2", "symbol_3", "symbol_4", "symbol_5", "symbol_6", "symbol_7",
            "symbol_8", "symbol_9", "symbol_10", "wild", "free_spins", "lucky_spin"
        };

        // A slot level: GameplayManager beside the slots' menu, which the mini-games switch off.
        static void Level(GameData data, string level)
        {
            ConfigScriptableObject c = data.config;
            // Obj with no parent always makes a new root, so each call to Level adds a fresh
            // Canvas and GameplayManager.
            GameObject canvas = Build.Obj("Canvas");
            canvas.Add<CanvasScaler>();
            GameplayManager g = Build.Obj("GameplayManager").Add<GameplayManager>();
            GameObject menu = Build.Obj("GameplayMenu", canvas);
            g.gameplayMenu = menu;
            // The background follows the level name in lower case, so a level "Vegas" uses
            // vegas_background.
            Build.Image(menu, "Background", level.ToLowerInvariant() + "_background");

            // A level name missing from the data throws KeyNotFoundException here.
            Reels reels = data.levels[level];
            // Each strip is cloned so the game's changes stay out of the loaded data, which
            // another Host may reuse.
            g.reel1 = (int[])reels.reel1.Clone();
            g.reel2 = (int[])reels.reel2.Clone();
            g.reel3 = (int[])reels.reel3.Clone();
            g.reel4 = (int[])reels.reel4.Clone();
            g.reel5 = (int[])reels.reel5.Clone();
            g.slotMachineSprites = new System.Collections.Generic.List<Sprite>();
            foreach (string s in symbolNames) g.slotMachineSprites.Add(Build.Sprite(s));
            // Five columns of three visible rows, and the four-row column array is left empty.
            g.columns3Rows = new GameObject[5];
            g.columns4Rows = new GameObject[0];
            for (int col = 0; col < 5; col++)
            {
                GameObject column = Build.Obj("Reels/Column" + (col + 1), menu);
                GameObject reel = Build.Obj("Reel", column);
                Build.Anim(reel);
                reel.Add<AnimationEvents>();
                // Each reel gets four symbol images. Top, Middle and Bottom print normally, while
                // a rule that is always false keeps Next out of the output.
                foreach (string row in new[] { "Top", "Middle", "Bottom", "Next" })
                {
                    GameObject symbol = Build.Image(reel, "Symbols/" + row, null).gameObject;
                    // Hit is a child object holding a watched animator, so a symbol's hit state
                    // prints in the scene listing.
                    Build.Anim(symbol, "Hit", true);
                    Build.Anim(symbol, "LineIndicatorHolder");
                    if (row == "Next") Build.VisibleWhen[symbol] = () => false;
                }
                // Columns start inactive, and with them their reels and symbols.
                column.SetActive(false);
                g.columns3Rows[col] = column;
            }

            GameObject lines = Build.Obj("Lines", menu);
            // Each of the 27 lines gets a Line, a watched animator on the line object itself and
            // five Field children, one per column.
            for (int i = 0; i < 27; i++)
            {
                GameObject lineObject = Build.Obj("Line" + (i + 1), lines);
                Line line = lineObject.Add<Line>();
                line.lineAnimator = Build.Anim(lineObject, true);
                line.fields = new GameObject[5];
                for (int k = 0; k < 5; k++) line.fields[k] = Build.Obj("Field" + (k + 1), lineObject);
            }
            g.linesIndicatorsHolder = lines.transform;
            g.casinoLinesButtons = new GameObject[27];
            for (int i = 0; i < 27; i++) g.casinoLinesButtons[i] = Build.Obj("LineButtons/LineButton" + (i + 1), menu);

            GameObject ui = Build.Obj("CasinoInterface", menu);
            GameObject coinsHolder = Build.Obj("CoinsHolder", ui);
            Build.Anim(coinsHolder, true);
            // One Text serves as both coinsText and coinsNumberText, so writing through either
            // changes the same label.
            g.coinsText = g.coinsNumberText = Build.Text(coinsHolder, "CoinsText");
            g.coinsTextAnimator = Build.Anim(coinsHolder, "CoinsText");
            Build.Image(coinsHolder, "PlusButton", "plus");
            g.playerLevelText = Build.Text(ui, "LevelHolder/LevelText");
            g.experienceProgressBar = Build.Image(ui, "LevelHolder/ExperienceBar", "experience_bar");
            g.spinAddExpAnimator = Build.Anim(ui, "LevelHolder/AddExp");
            g.roundWonText = Build.Text(ui, "WinHolder/RoundWonText");
            g.totalWinCoinsAnimator = Build.Anim(ui, "WinHolder/TotalWinCoins");
            g.currentLinesPlayingText = Build.Text(ui, "LinesHolder/LinesText");
            g.currentBetText = Build.Text(ui, "BetHolder/BetText");
            g.totalBetText = Build.Text(ui, "TotalBetHolder/TotalBetText");
            Build.Image(ui, "BackButton", "back");

            GameObject lineSet = Build.Obj("LineSet", ui);
            g.lineSetAnimator = Build.Anim(lineSet, true);
            GameObject lineOffers = Build.Obj("LineOffers", lineSet);
            // Offers are made from 27 down to 1, so Lines27 is the first child.
            for (int n = 27; n >= 1; n--) Offer(lineOffers, "Lines", n);
            g.linesOffersHolder = lineOffers.transform;
            // The offer lists print only while their animator is in ShowOffers. While closed they
            // stay built and active but unseen.
            Build.VisibleWhen[lineOffers] = () => g.lineSetAnimator.state == "ShowOffers";
            GameObject betSet = Build.Obj("BetSet", ui);
            g.betSetAnimator = Build.Anim(betSet, true);
            GameObject betOffers = Build.Obj("BetOffers", betSet);
            // Bet offers come from the GameplayManager's own betsPerLine values, which this method
            // does not set. There is one offer per value, named as Bet5 for 5.
            foreach (int bet in g.betsPerLine) Offer(betOffers, "Bet", bet);
            g.betOffersHolder = betOffers.transform;
            Build.VisibleWhen[betOffers] = () => g.betSetAnimator.state == "ShowOffers";
            g.autoSpinSetAnimator = Build.Anim(ui, "AutoSpinSet", true);

            GameObject spin = Build.Obj("SpinButton", ui);
            SpinButton spinButton = spin.Add<SpinButton>();
            spinButton.spinHolder = Build.Image(spin, "Spin", "spin").gameObject;
            // Of the four faces only Stop is a Button. Every face but Spin starts inactive, so
            // Spin is the one that shows first.
            spinButton.stopHolder = Build.Button(spin, "Stop", "stop").gameObject;
            spinButton.freeSpinHolder = Build.Image(spin, "FreeSpin", "free_spin").gameObject;
            spinButton.autoSpinStopHolder = Build.Image(spin, "AutoSpinStop", "stop_auto_spin").gameObject;
            spinButton.stopHolder.SetActive(false);
            spinButton.freeSpinHolder.SetActive(false);
            spinButton.autoSpinStopHolder.SetActive(false);
            g.spinButton = spinButton;

            GameObject auto = Build.Obj("AutoSpinButton", ui);
            AutoSpinButton autoButton = auto.Add<AutoSpinButton>();
            autoButton.autoSpinHolder = Build.Image(auto, "AutoSpin", "auto_spin").gameObject;
            autoButton.spinsLeftHolder = Build.Image(auto, "SpinsLeft", "spins_left").gameObject;
            // The counters' animators sit on their holders, which start inactive with their
            // Counter texts beneath them.
            Build.Anim(autoButton.spinsLeftHolder);
            g.autoSpinCounterText = Build.Text(autoButton.spinsLeftHolder, "Counter");
            autoButton.freeSpinsLeftHolder = Build.Image(auto, "FreeSpinsLeft", "free_spins_left").gameObject;
            Build.Anim(autoButton.freeSpinsLeftHolder);
            g.freeSpinCounterText = Build.Text(autoButton.freeSpinsLeftHolder, "Counter");
            autoButton.spinsLeftHolder.SetActive(false);
            autoButton.freeSpinsLeftHolder.SetActive(false);
            g.autoSpinButton = autoButton;
            Build.Image(ui, "DoubleButton", "double");
            Animator doubleButton = g.doubleButtonAnimator = Build.Anim(ui, "DoubleButton");
            // The double button prints only while its animator is in ShowButton.
            Build.VisibleWhen[doubleButton.gameObject] = () => doubleButton.state == "ShowButton";

            GameObject freeCoins = Build.Obj("FreeCoinsHolder", menu);
            Build.Image(freeCoins, "FreeCoinsButton", "free_coins");
            g.coinsRewardCountDownText = Build.Text(freeCoins, "CountDownText");
            g.claimTokensAnimator = Build.Anim(freeCoins, "ClaimTokens", true);

            GameObject settings = Settings(menu, out g.musicButtonOffImage, out g.soundButtonOffImage);
            g.settingsMenuHolder = settings;
            g.settingsMenuAnimator = settings.transform.GetChild(0).GetComponent<Animator>();

            GameObject popups = Build.Obj("Popups", canvas);
            g.levelUpHolder = Build.Popup(popups, "LevelUpHolder", "level_up");
            // Child 0 of the level-up popup is its AnimationHolder, which holds the level text,
            // the digit holder and the new bet and scatter parts.
            GameObject levelUp = g.levelUpHolder.transform.GetChild(0).gameObject;
            g.levelUnlockLevelNumberText = Build.Text(levelUp, "LevelText");
            g.levelUnlockedSpritesNumberHolder = Build.Obj("LevelNumber", levelUp);
            g.numberSprites = Build.Digits();
            NewBetAndScatter(levelUp, out g.newScatterHolder, out g.newBetHolder);
            g.newCasinoUnlockedHolder = NewCasino(popups).gameObject;
            g.bigWinHolder = Build.Popup(popups, "BigWinHolder", "big_win");
            g.megaWinHolder = Build.Popup(popups, "MegaWinHolder", "mega_win");
            g.jackpotWinHolder = Build.Popup(popups, "JackpotWinHolder", "jackpot");
            g.luckySpinAnimationHolder = Build.Popup(popups, "LuckySpinHolder", "lucky_spin_win");
            g.nearMissAnimationHolder = Build.Popup(popups, "NearMissHolder", "near_miss");
            g.freeSpinAnimationHolder = Build.Popup(popups, "FreeSpinHolder", "free_spins_win");
            g.fiveInARowHolder = Build.Popup(popups, "FiveInARowHolder", "five_in_a_row");

            g.achievementsPopup = Build.Popup(popups, "AchievementsPopup", "achievements_background");
            // AchievementTooltips reuses the BackgroundHolder made by this popup's sprite. The
            // lambda receives the five tooltip rows in the order win, visitors, pocket, cards,
            // special.
            Build.AchievementTooltips(g.achievementsPopup, c, (win, visitors, pocket, cards, special) =>
            {
                g.winAchievements = win;
                g.casinoVisitorsAchievements = visitors;
                g.moneyInPocketAchievements = pocket;
                g.cardsInRowGuessedAchievements = cards;
                g.specialAchievements = special;
            });
            g.paytabelPopup = Build.Popup(popups, "PaytablePopup", "paytable");
            // Paytable sits on the popup root. Its thirteen Symbol images start without sprites,
            // so they print nothing until the script fills them.
            Paytable paytable = g.paytabelPopup.Add<Paytable>();
            paytable.slotImages = new Image[symbolNames.Length];
            for (int i = 0; i < symbolNames.Length; i++)
                paytable.slotImages[i] = Build.Image(g.paytabelPopup, "AnimationHolder/Symbols/Symbol" + (i + 1), null);
            g.freeCoinsPopup = Build.Popup(popups, "FreeCoinsPopup", "free_coins_background");
            // These three images go under the BackgroundHolder that Popup created for the
            // free-coins background.
            Build.Image(g.freeCoinsPopup, "AnimationHolder/BackgroundHolder/VisitPageButton", "visit_page");
            Build.Image(g.freeCoinsPopup, "AnimationHolder/BackgroundHolder/FollowUsOnFacebook", "follow_us");
            Build.Image(g.freeCoinsPopup, "AnimationHolder/BackgroundHolder/VisitOurStorePage", "store_page");
            g.watchVideoPopup = Build.Popup(popups, "WatchVideoPopup", "watch_video");
            g.videoNotAvailablePopup = Build.Popup(popups, "VideoNotAvailablePopup", "video_not_available");

            RewardAnimation(canvas, out g.watchVideoRewardAnimator);
            g.achievementUnlockedHolder = Build.AchievementUnlocked(canvas);
            // The click blocker is built inactive. The interstitial and loading holders below are
            // built active and then switched off.
            g.clickBlocker = Build.Obj("ClickBlocker", canvas, false);
            g.interstitialAnimationHolder = Build.Image(canvas, "InterstitialAnimationHolder", "waiting").gameObject;
            g.interstitialAnimationHolder.SetActive(false);
            g.loadingHolder = Build.Obj("LoadingHolder", canvas);
            Build.Anim(g.loadingHolder, "AnimationHolder");
            // Anim and Image both resolve AnimationHolder to the same child, so the loading
            // picture and its animator share one object.
            Build.Image(g.loadingHolder, "AnimationHolder", "loading");
            g.loadingHolder.SetActive(false);

            g.redBlackCardGame = CardGame(canvas);
            // The wheel popup sits directly under the canvas, and the GameplayManager keeps its
            // root object rather than the LuckySpinGame.
            g.spinningGame = Build.Wheel(canvas, data.wheel).gameObject;

            // Clip lengths are in seconds. The level music is 60 s, which is 60000 samples, and it
            // is named after the level like the background.
            g.bigWin = Build.Clip("big_win", 4f);
            g.megaWin = Build.Clip("mega_win", 4f);
            g.jackpotWin = Build.Clip("jackpot_win", 4f);
            g.nearMiss = Build.Clip("near_miss", 2f);
            g.freeSpinWin = Build.Clip("free_spin_win", 4f);
            g.luckySpinWin = Build.Clip("lucky_spin_win", 2f);
            g.levelUnlocked = Build.Clip("level_unlocked", 2f);
            g.spinningMusic = Build.Clip(level.ToLowerInvariant() + "_music", 60f);
        }

        // A choice in the line or bet menu, seen while its menu is open.
        static void Offer(GameObject parent, string name, int value)
        {
            // Each offer is named by menu and value, as Lines27 or Bet5. It starts in its
            // unselected look and carries its value as text.
            OfferButton offer = Build.Obj(name + value, parent).Add<OfferButton>();
            offer.selectedHolder = Build.Image(offer.gameObject, "Selected", "offer_selected").gameObject;
            offer.selectedHolder.SetActive(false);
            offer.notSelectedHolder = Build.Image(offer.gameObject, "NotSelected", "offer").gameObject;
            Build.Text(offer.gameObject, "Value", value.ToString());
        }

        // The double-or-nothing game: six cards of the last game's row, five to guess in turn.
        static GameObject CardGame(GameObject canvas)
        {
            // Popup gets no sprite here, so the panel goes straight under AnimationHolder.
            GameObject root = Build.Popup(canvas, "LowHighGame");
            LowHighGameManager game = root.Add<LowHighGameManager>();
            GameObject panel = Build.Obj("AnimationHolder/LowHighPanel", root);
            game.cards = new[] { Build.Sprite("hearts"), Build.Sprite("diamonds"), Build.Sprite("clubs"), Build.Sprite("spades") };
            GameObject cards = Build.Obj("Cards", panel);
            game.openingCardsAnimator = Build.Anim(cards, true);
            // Eleven cards, all with Front images in cardsImages. Only Card7 to Card11 also get a
            // Back and a turn number from 1 to 5.
            game.cardsImages = new Image[11];
            for (int i = 0; i < 11; i++)
            {
                GameObject card = Build.Obj("Card" + (i + 1), cards);
                LowHighCard lowHighCard = card.Add<LowHighCard>();
                lowHighCard.frontImage = game.cardsImages[i] = Build.Image(card, "Front", null);
                if (i < 6) continue;
                int turn = i - 5;
                GameObject back = Build.Image(card, "Back", "card_back").gameObject;
                // A hidden card shows its front once the opening state has reached its turn, and
                // its back before that. In state Card3, cards 7 to 9 show fronts while 10 and 11
                // show backs.
                Build.VisibleWhen[lowHighCard.frontImage.gameObject] = () => Turned(game.openingCardsAnimator.state) >= turn;
                Build.VisibleWhen[back] = () => Turned(game.openingCardsAnimator.state) < turn;
            }
            game.winText = Build.Text(panel, "WinText");
            game.winTextParticles = game.winText.gameObject.Add<ParticleSystem>();
            game.redWinText = Build.Text(panel, "RedWinText");
            game.cardWinText = Build.Text(panel, "CardWinText");
            // Button sprites are the button names in lower case, as redbutton for RedButton.
            foreach (string button in new[] { "RedButton", "BlackButton", "HeartsButton", "DiamondsButton", "ClubsButton", "SpadesButton", "CashOutButton" })
                Build.Button(panel, "ButtonsHolder/" + button, button.ToLowerInvariant());
            return root;
        }

        // The opening animation's state "CardN" shows the first N hidden cards.
        static int Turned(string state)
        {
            // The digits after Card give the count, so Card12 gives 12. Any other state, or one
            // like Cards or Card with no number, gives 0, and then every hidden card shows its
            // back.
            return state.StartsWith("Card") && int.TryParse(state.Substring(4), out int n) ? n : 0;
        }
    }
}
