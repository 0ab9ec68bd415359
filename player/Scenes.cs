/*
 * Registers one builder per scene name with the engine and, when that scene loads, creates its
 * objects and fills their inspector fields. Engine.LoadScene runs a builder with Awake held back,
 * then wakes the new active behaviours once it returns, so every field set here is in place before
 * any Awake reads it. Splash makes the manager objects, one AudioSource per sound and the loading
 * canvas. MainMenu makes the canvas and a LevelSelectManager and wires its fields through the
 * helper builders, which hand back the parts the caller keeps as return values and out parameters.
 * All builders read the one GameData passed to Register.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SlotPlayer
{
    // The scene builders: each creates the objects that Unity's scene file would, with the
    // inspector values, before the engine wakes them.
    public static partial class Scenes
    {
        public static void Register(GameData data)
        {
            // Each lambda runs only when the engine loads that scene, so the objects are built
            // anew on every load from the same GameData.
            Engine.RegisterScene("Splash", () => Splash(data));
            Engine.RegisterScene("MainMenu", () => MainMenu(data));
            for (int i = 1; i <= 5; i++)
            {
                // Declared inside the loop so each lambda captures its own name, giving the scenes
                // Level1 to Level5; a variable shared across iterations would leave every closure
                // with the last value, Level5.
                string level = "Level" + i;
                Engine.RegisterScene(level, () => Level(data, level));
            }
        }

        // The kept managers, GlobalVariables first, and the splash with its loading canvas.
        static void Splash(GameData data)
        {
            // configSO is filled in here, before Awake, because the engine calls Awake only after
            // this builder has returned.
            Build.Obj("GlobalVariables").Add<GlobalVariables>().configSO = data.config;
            Build.Obj("PlayerLevelingManager").Add<PlayerLevelingManager>();
            Build.Obj("CoinsManager").Add<CoinsManager>();
            Sounds(Build.Obj("SoundManager"));
            // This one object carries two components, the CMS component and NotificationsManager.
            GameObject native = Build.Obj("ZenvirixCMS");
            native.Add<ZenvirixCMS>();
            native.Add<NotificationsManager>();
            Build.Obj("AssetBundleManager").Add<AssetBundleManager>();

            GameObject canvas = Build.Obj("LoadingCanvas");
            canvas.Add<CanvasScaler>();
            GameObject holder = Build.Obj("AnimationHolder", canvas);
            Build.Anim(holder, true);
            Build.Image(holder, "Splash", "splash");
            Build.Image(holder, "ZenvirixLoadingHolder", "loading");
            // Slpash sits on its own root named Splash, apart from the image of the same name
            // under AnimationHolder.
            Build.Obj("Splash").Add<Slpash>();
        }

        /// <summary>
        /// Each SoundManager field gets its own child AudioSource named after the sound, with a
        /// clip of the given length in seconds; only SlotSelectMusic and SpinningMusic loop.
        /// </summary>
        static void Sounds(GameObject go)
        {
            SoundManager s = go.Add<SoundManager>();
            // A local function, so every source is parented to go, the SoundManager object; loop
            // defaults to false.
            AudioSource Source(string name, float seconds, bool loop = false)
            {
                AudioSource a = Build.Obj(name, go).Add<AudioSource>();
                a.clip = Build.Clip(name, seconds);
                a.loop = loop;
                return a;
            }
            s.slotSelectMusic = Source("SlotSelectMusic", 60f, true);
            s.buttonClick = Source("ButtonClick", 0.2f);
            s.slotSelected = Source("SlotSelected", 0.5f);
            s.selectMenuExpand = Source("SelectMenuExpand", 0.3f);
            s.selectMenuShrink = Source("SelectMenuShrink", 0.3f);
            s.spinningMusic = Source("SpinningMusic", 60f, true);
            s.oneSlotStop = Source("OneSlotStop", 0.2f);
            s.diamondSlot = Source("DiamondSlot", 1f);
            s.coinsWon = Source("CoinsWon", 1.5f);
            // Five line-draw sources in one array, named LineDraw1 to LineDraw5 for indices 0 to
            // 4.
            s.lineDrawFirstTime = new AudioSource[5];
            for (int i = 0; i < 5; i++) s.lineDrawFirstTime[i] = Source("LineDraw" + (i + 1), 1f);
            s.cardTurn = Source("CardTurn", 0.5f);
            s.cardTurnWrong = Source("CardTurnWrong", 0.5f);
            s.cardTurnCorrect = Source("CardTurnCorrect", 0.5f);
            s.levelUnlocked = Source("LevelUnlocked", 2f);
            s.spinningWheelSound = Source("SpinningWheelSound", 3f);
            s.spinningSound = Source("SpinningSound", 3f);
            s.bigWin = Source("BigWin", 4f);
            s.megaWin = Source("MegaWin", 4f);
            s.jackpotWin = Source("JackpotWin", 4f);
            s.nearMiss = Source("NearMiss", 2f);
            s.freeSpinWin = Source("FreeSpinWin", 4f);
            s.luckySpinWin = Source("LuckySpinWin", 2f);
            // The same sprite names that the settings buttons use for their images.
            s.soundOnSprite = Build.Sprite("sound_on");
            s.soundOffSprite = Build.Sprite("sound_off");
            s.musicOnSprite = Build.Sprite("music_on");
            s.musicOffSprite = Build.Sprite("music_off");
        }

        // The settings menu with its music and sound buttons and their off overlays.
        static GameObject Settings(GameObject canvas, out Image musicOff, out Image soundOff)
        {
            // The animator sits on AnimationHolder, the first child made under the menu; MainMenu
            // reads it back with GetChild(0), so another child created ahead of it would break
            // that lookup.
            GameObject settings = Build.Obj("SettingsMenu", canvas);
            GameObject holder = Build.Obj("AnimationHolder", settings);
            Build.Anim(holder, true);
            Build.Image(holder, "MusicButton", "music_on");
            // Only the off overlays are returned, through out parameters; the button images
            // themselves are not kept.
            musicOff = Build.Image(holder, "MusicButton/Off", "music_off");
            Build.Image(holder, "SoundButton", "sound_on");
            soundOff = Build.Image(holder, "SoundButton/Off", "sound_off");
            return settings;
        }

        /// <summary>
        /// Each holder gets a Value text and an animator; MainMenu passes the level-up popup's
        /// content, so both end up inside that popup.
        /// </summary>
        static void NewBetAndScatter(GameObject holder, out GameObject scatter, out GameObject bet)
        {
            scatter = Build.Obj("NewScatterHolder", holder);
            Build.Text(scatter, "Value");
            Build.Anim(scatter, true);
            bet = Build.Obj("NewBetHolder", holder);
            Build.Text(bet, "Value");
            Build.Anim(bet, true);
        }

        static NewCasinoUnlocked NewCasino(GameObject parent)
        {
            // The popup root carries the NewCasinoUnlocked component, while its images and texts
            // are made under AnimationHolder/BackgroundHolder; both images are created with a null
            // sprite name.
            GameObject popup = Build.Popup(parent, "NewCasinoUnlockedHolder");
            GameObject background = Build.Obj("AnimationHolder/BackgroundHolder", popup);
            Build.Anim(background, true);
            NewCasinoUnlocked n = popup.Add<NewCasinoUnlocked>();
            n.casinoImage = Build.Image(background, "CasinoImage", null);
            n.newSkinImage = Build.Image(background, "NewSkinImage", null);
            n.newLinesText = Build.Text(background, "NewLinesText");
            n.enterCasinoCoinsText = Build.Text(background, "EnterCasinoCoinsText");
            return n;
        }

        static GameObject RewardAnimation(GameObject parent, out Animator animator)
        {
            // Starts inactive with a fixed +500 label; MainMenu keeps only the animator and drops
            // the returned object.
            GameObject reward = Build.Obj("WatchVideoReward", parent);
            animator = Build.Anim(reward, true);
            Build.Image(reward, "CoinsImage", "coins");
            Build.Text(reward, "CoinsImage/Text", "+500");
            reward.SetActive(false);
            return reward;
        }

        // The main menu: casino and slot select, the top bar, popups, the wheel, daily reward.
        static void MainMenu(GameData data)
        {
            ConfigScriptableObject c = data.config;
            GameObject canvas = Build.Obj("Canvas");
            canvas.Add<CanvasScaler>();
            GameObject manager = Build.Obj("LevelSelectManager");
            LevelSelectManager m = manager.Add<LevelSelectManager>();

            GameObject background = Build.Obj("Background", canvas);
            Build.Image(background, "Sky", "menu_background");
            // Three clouds with speeds 20, 35 and 50, placed at x 0, 2000 and 4000 and y 300, 200
            // and 100; the cloud image is requested under Background by the cloud's own name.
            for (int i = 0; i < 3; i++)
            {
                GameObject cloud = Build.Obj("Cloud" + (i + 1), background);
                Build.Image(background, cloud.name, "cloud");
                cloud.Add<Cloud>().cloudSpeed = 20f + 15f * i;
                cloud.transform.localPosition = new Vector3(2000f * i, 300f - 100f * i, 0f);
            }
            m.fourThreeAdditionalsHolder = Build.Obj("FourThreeAdditionals", canvas, false);

            GameObject top = Build.Obj("TopBar", canvas);
            // The coins text and its animator use the same path, CoinsHolder/CoinsText.
            m.coinsNumberText = Build.Text(top, "CoinsHolder/CoinsText");
            m.coinsTextAnimator = Build.Anim(top, "CoinsHolder/CoinsText");
            Build.Image(top, "CoinsHolder/PlusButton", "plus");
            m.playerLevelText = Build.Text(top, "LevelHolder/LevelText");
            m.experienceProgressBar = Build.Image(top, "LevelHolder/ExperienceBar", "experience_bar");
            m.vipMemberButton = Build.Image(top, "VipMemberButton", "vip").gameObject;
            Build.Image(top, "AchievementsButton", "achievements");
            Build.Image(top, "LuckySpinButton", "lucky_wheel");

            GameObject casinos = Build.Obj("CasinoSelectMenu", canvas);
            Build.Anim(casinos, true);
            // One casino image per entry in casinoLines: with three entries the menu gets Casino1
            // to Casino3 with sprites casino_1 to casino_3.
            for (int i = 0; i < c.casinoLines.Length; i++)
                Build.Image(casinos, "Casino" + (i + 1), "casino_" + (i + 1));
            m.casinoSelectMenu = casinos;

            GameObject slots = Build.Obj("SlotsSelectMenu", canvas);
            Animator slide = Build.Anim(slots, true);
            // The slot list counts as visible only while the slide animator's state is
            // CasinoSelected; the lambda reads that state each time it is asked.
            Build.VisibleWhen[slots] = () => slide.state == "CasinoSelected";
            m.slotsSelectMenu = slots;
            Build.Image(slots, "BackButton", "back");
            GameObject scroll = Build.Obj("ScrollRect", slots);
            ScrollRect scrollRect = scroll.Add<ScrollRect>();
            GameObject list = Build.Obj("ScrollObjectHolder", scroll);
            scrollRect.content = (RectTransform)list.transform;
            // Slots are counted by casinoUnlockLevels, not casinoLines; any index at or past
            // casinoLines.Length gets the coming-soon sprite, so with 5 lines and 6 unlock levels
            // Slot6 shows slot_coming_soon.
            for (int i = 0; i < c.casinoUnlockLevels.Length; i++)
            {
                GameObject slot = Build.Obj("Slot" + (i + 1), list);
                Build.Image(slot, "AnimationHolder", i < c.casinoLines.Length ? "slot_" + (i + 1) : "slot_coming_soon");
                Build.Anim(slot, "AnimationHolder");
                GameObject locked = Build.Obj("LevelUnlock", slot);
                Build.Anim(locked, "AnimationHolder", true);
                Build.Image(locked, "AnimationHolder/Padlock", "padlock");
                Build.Text(locked, "AnimationHolder/UnlockText");
                // The same slot object carries both LevelSelectSlot and LevelSelectCasino, each
                // given the zero-based index i.
                LevelSelectSlot s = slot.Add<LevelSelectSlot>();
                s.slotIndex = i;
                s.levelUnlockObject = locked;
                LevelSelectCasino sc = slot.Add<LevelSelectCasino>();
                sc.casinoIndex = i;
                // Snap points step with the slot index: for i = 2 they are -1280 and -1120.
                sc.snapingPoint = -640f * i;
                sc.jebeniSnapingPoint = -560f * i;
            }
            // Paralax is both a child object of Background and an image name requested under
            // Background, with speed 0.1 and the slot list's ScrollRect.
            GameObject paralax = Build.Obj("Paralax", background);
            Build.Image(background, "Paralax", "hills");
            Paralax p = paralax.Add<Paralax>();
            p.paralaxSpeed = 0.1f;
            p.mainScrollRect = scrollRect;
            // MoveBackground runs on every scroll change of the slot list; the new value itself is
            // not passed on.
            scrollRect.onValueChanged.AddListener(value => p.MoveBackground());

            GameObject settings = Settings(canvas, out Image musicOff, out Image soundOff);
            m.settingsMenuHolder = settings;
            // Relies on Settings having made AnimationHolder as the menu's first child.
            m.settingsMenuAnimator = settings.transform.GetChild(0).GetComponent<Animator>();
            m.musicButtonOffImage = musicOff;
            m.soundButtonOffImage = soundOff;
            m.padlocksHolder = Build.Obj("Padlocks", canvas).transform;

            GameObject popups = Build.Obj("Popups", canvas);
            m.levelUpHolder = Build.Popup(popups, "LevelUpHolder", "level_up");
            // The popup's first child is the parent for the level text, the number holder and the
            // new bet and scatter holders.
            GameObject levelUp = m.levelUpHolder.transform.GetChild(0).gameObject;
            m.levelUnlockLevelNumberText = Build.Text(levelUp, "LevelText");
            m.levelUnlockedSpritesNumberHolder = Build.Obj("LevelNumber", levelUp);
            m.numberSprites = Build.Digits();
            NewBetAndScatter(levelUp, out m.newScatterHolder, out m.newBetHolder);
            // NewCasino returns the component; the manager keeps its popup object.
            m.newCasinoUnlockedHolder = NewCasino(popups).gameObject;

            m.notAppropriateLevelPopup = Build.Popup(popups, "NotAppropriateLevelPopup", "not_appropriate_level");
            Build.Text(m.notAppropriateLevelPopup, "AnimationHolder/BackgroundHolder/RequiredLevelText");
            m.achievementsPopup = Build.Popup(popups, "AchievementsPopup", "achievements_background");
            // The callback receives the five achievement groups that Build makes and stores each
            // on the manager.
            Build.AchievementTooltips(m.achievementsPopup, c, (win, visitors, pocket, cards, special) =>
            {
                m.winAchievements = win;
                m.casinoVisitorsAchievements = visitors;
                m.moneyInPocketAchievements = pocket;
                m.cardsInRowGuessedAchievements = cards;
                m.specialAchievements = special;
            });
            m.vipMemberPopup = Build.Popup(popups, "VipMemberPopup", "vip_membership");
            m.watchVideoPopup = Build.Popup(popups, "WatchVideoPopup", "watch_video");
            m.videoNotAvailablePopup = Build.Popup(popups, "VideoNotAvailablePopup", "video_not_available");
            m.noInternetConnectionPopup = Build.Popup(popups, "NoInternetConnectionPopup", "no_internet");
            // The lucky wheel is built from data.wheel; the manager keeps only its object.
            m.luckySpinGame = Build.Wheel(popups, data.wheel).gameObject;

            GameObject daily = Build.Obj("DailyRewardPopup", popups);
            // Made by hand rather than with Build.Popup, so it is added to Build.Popups here and
            // hidden once its parts exist.
            Build.Popups.Add(daily);
            Build.Image(daily, "Background", "daily_reward");
            // Two animators, one on the popup root and one on its DailyRewards child; both go to
            // the Dailyreward component at the end.
            Animator dailyPopup = Build.Anim(daily);
            Animator dailyRewards = Build.Anim(daily, "DailyRewards", true);
            daily.SetActive(false);

            // The downloading bar, the interstitial holder and the loading holder all start
            // inactive.
            GameObject downloading = Build.Obj("Downloading", canvas);
            m.downloadingAnimator = Build.Anim(downloading, true);
            m.downloadProgressBar = Build.Image(downloading, "ProgressBar", "download_bar");
            downloading.SetActive(false);
            RewardAnimation(canvas, out m.watchVideoRewardAnimator);
            m.achievementUnlockedHolder = Build.AchievementUnlocked(canvas);
            m.interstitialAnimationHolder = Build.Image(canvas, "InterstitialAnimationHolder", "waiting").gameObject;
            m.interstitialAnimationHolder.SetActive(false);
            m.loadingHolder = Build.Obj("LoadingHolder", canvas);
            Build.Anim(m.loadingHolder, "AnimationHolder");
            Build.Image(m.loadingHolder, "AnimationHolder", "loading");
            m.loadingHolder.SetActive(false);

            // Dailyreward lives on its own root object and reaches the popup only through the two
            // animators.
            Dailyreward d = Build.Obj("Dailyreward").Add<Dailyreward>();
            d.dailyPopupAnimator = dailyPopup;
            d.dailyRewardsAnimator = dailyRewards;
        }
    }
}
