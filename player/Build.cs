/*
 * Creates scene objects by slash-separated child paths, reusing children that already exist,
 * attaches components only where missing, and hands out sprites cached by name. Three shared
 * registries, Popups, Watched and VisibleWhen, fill up as objects are built and are read when the
 * scene is printed. Clear empties them but leaves the sprite cache. The larger builders are made
 * from the small ones: Popup uses Obj and Anim, Button puts a Button over an Image at the same
 * path, and Wheel builds a popup and wires a LuckySpinGame from the wheel data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SlotPlayer
{
    // Helpers for the scene builders: objects by path, UI parts, blank art, and what `show` prints.
    public static class Build
    {
        // Objects that `show` reports as open popups when they are active.
        public static readonly HashSet<GameObject> Popups = new HashSet<GameObject>();
        // Animators whose state `show` prints.
        public static readonly HashSet<Animator> Watched = new HashSet<Animator>();
        // Images that the player sees only while the rule holds (cards turned by an animation).
        public static readonly Dictionary<GameObject, Func<bool>> VisibleWhen = new Dictionary<GameObject, Func<bool>>();

        /// <summary>
        /// Sprite cache keyed by name. Clear never empties it, so a name yields the same Sprite
        /// object for every later request, in later worlds too.
        /// </summary>
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// Empties only the three registries, so objects from an earlier build stop appearing in
        /// printed output.
        /// </summary>
        public static void Clear()
        {
            Popups.Clear();
            Watched.Clear();
            VisibleWhen.Clear();
        }

        public static Sprite Sprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite s)) sprites[name] = s = new Sprite(name);
            return s;
        }

        /// <summary>
        /// Names count up from first: Sprites("casino", 3, 2) yields casino_2, casino_3 and
        /// casino_4, and a count of zero gives an empty array.
        /// </summary>
        public static Sprite[] Sprites(string prefix, int count, int first = 1)
        {
            var list = new Sprite[count];
            for (int i = 0; i < count; i++) list[i] = Sprite(prefix + "_" + (i + first));
            return list;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            // Mono clip at 1000 samples a second, so the sample count is seconds times 1000,
            // truncated: 4f gives 4000 samples, which is four seconds.
            return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        }

        // Makes (or finds) the object at a path of child names below parent.
        public static GameObject Obj(string path, GameObject parent = null, bool active = true)
        {
            // With no parent the first part has nothing to search, so it always makes a new root,
            // even if an object by that name already exists. Later parts reuse a matching child:
            // for "A/B" under P, an existing P/A is reused and B is made under it if absent.
            GameObject go = parent;
            foreach (string part in path.Split('/'))
            {
                Transform found = go == null ? null : go.transform.Find(part);
                if (found != null)
                {
                    go = found.gameObject;
                    continue;
                }
                var made = new GameObject(part);
                if (go != null) made.transform.SetParent(go.transform);
                go = made;
            }
            // Only the last object is switched off, and passing true never re-activates an
            // existing inactive one.
            if (!active) go.SetActive(false);
            return go;
        }

        public static T Add<T>(this GameObject go) where T : Component, new()
        {
            // Returning the existing component lets several helpers target one path without
            // duplicates, as Button does after Image.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        public static Text Text(GameObject parent, string path, string text = "")
        {
            Text t = Obj(path, parent).Add<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(GameObject parent, string path, string sprite)
        {
            Image i = Obj(path, parent).Add<Image>();
            // A null name leaves the image without a sprite, and such images are not printed until
            // a script assigns one.
            i.sprite = sprite == null ? null : Sprite(sprite);
            return i;
        }

        public static Animator Anim(GameObject go, bool watched = false)
        {
            Animator a = go.Add<Animator>();
            if (watched) Watched.Add(a);
            return a;
        }

        public static Animator Anim(GameObject parent, string path, bool watched = false)
        {
            return Anim(Obj(path, parent), watched);
        }

        // An inactive popup whose child 0 carries the show/hide animator.
        public static GameObject Popup(GameObject parent, string name, string sprite = null)
        {
            GameObject popup = Obj(name, parent);
            // Obj creates AnimationHolder first, so for a new popup it is child 0, which other
            // builders fetch with GetChild(0). The popup is switched off after its children exist,
            // which hides the whole subtree.
            GameObject holder = Obj("AnimationHolder", popup);
            Anim(holder);
            if (sprite != null) Image(holder, "BackgroundHolder", sprite);
            popup.SetActive(false);
            Popups.Add(popup);
            return popup;
        }

        public static Button Button(GameObject parent, string path, string sprite)
        {
            Image(parent, path, sprite);
            return Obj(path, parent).Add<Button>();
        }

        public static AchievementUnlocked AchievementUnlocked(GameObject parent)
        {
            // Unlike Popup, this holder stays active, and its animator is watched so that any
            // state other than empty, Idle or Invisible is printed.
            GameObject holder = Obj("AchievementUnlocked", parent);
            AchievementUnlocked a = holder.Add<AchievementUnlocked>();
            GameObject anim = Obj("AnimationHolder", holder);
            Anim(anim, true);
            a.achievementIcon = Image(anim, "Icon", null);
            a.achievementText = Text(anim, "Name");
            a.rewardText = Text(anim, "Reward");
            return a;
        }

        // The achievement groups of the achievements popup, each a row of tooltips.
        public static Tooltip[] Tooltips(GameObject holder, string group, string prefix, string[] names, int[] rewards)
        {
            // names and rewards are parallel arrays: rewards needs at least names.Length entries
            // or the indexing throws. Objects are numbered from 1, as Win1 and Win2, and a name
            // "First" with reward 100 gives the text "First: 100 coins".
            GameObject row = Obj(group, holder);
            var list = new Tooltip[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                GameObject t = Obj(prefix + (i + 1), row);
                list[i] = t.Add<Tooltip>();
                GameObject anim = Obj("AnimationHolder", t);
                Anim(anim, true);
                Text(anim, "Description", names[i] + ": " + rewards[i] + " coins");
                Image(t, "Shadow", "locked");
            }
            return list;
        }

        public static void AchievementTooltips(GameObject popup, ConfigScriptableObject c, Action<Tooltip[], Tooltip[], Tooltip[], Tooltip[], Tooltip[]> set)
        {
            // This path runs through the AnimationHolder and BackgroundHolder that Popup made, so
            // the popup needs a sprite if BackgroundHolder is to be reused rather than created
            // bare. The five groups are built in argument order and handed to set together.
            GameObject holder = Obj("AnimationHolder/BackgroundHolder/AchievementsMask/AchievementsHolder", popup);
            set(Tooltips(holder, "WinAchievements", "Win", c.winAchievementsStrings, c.winAchievementsRewards),
                Tooltips(holder, "CasinoVisitorsAchievements", "Visitor", c.casinoVisitorsStrings, c.casinoVisitorsRewards),
                Tooltips(holder, "MoneyInPocketAchievements", "Pocket", c.moneyInPocketStrings, c.moneyInPocketRewards),
                Tooltips(holder, "CardsInRowAchievements", "Cards", c.cardsInRowGuessedStrings, c.cardsInRowGuessedRewards),
                Tooltips(holder, "SpecialAchievements", "Special", c.specialAchievementsStrings, c.specialAchievementsRewards));
        }

        // The digit images that the level-up popup copies: assets, not scene objects.
        public static GameObject[] Digits()
        {
            // Index i holds the digit_i sprite, so digits[7] draws a 7. These objects have no
            // parent and are handed to Engine.Prefab.
            var digits = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                digits[i] = new GameObject("Digit" + i);
                digits[i].AddComponent<Image>().sprite = Sprite("digit_" + i);
                Engine.Prefab(digits[i]);
            }
            return digits;
        }

        public static LuckySpinGame Wheel(GameObject parent, Wheel data)
        {
            GameObject root = Popup(parent, "LuckySpinGame");
            LuckySpinGame game = root.Add<LuckySpinGame>();
            // Popup was given no sprite, so this child 0 is an AnimationHolder with no
            // BackgroundHolder.
            GameObject anim = root.transform.GetChild(0).gameObject;
            // Stopping points are cloned and rewards rebuilt, so changes the game makes to these
            // arrays do not reach the loaded GameData, which a later Host may reuse.
            game.stopingPoints = (float[])data.stopingPoints.Clone();
            game.rewards = new LuckySpinGame.Reward[data.rewards.Length];
            for (int i = 0; i < data.rewards.Length; i++)
                game.rewards[i] = new LuckySpinGame.Reward(data.rewards[i].coinsMultiplier, data.rewards[i].spins, data.rewards[i].diamonds);
            Anim(anim, "StoppingPoint");
            Image(anim, "Wheel", "wheel");
            game.wheelTransform = Obj("Wheel", anim).transform;
            game.wheelAnimator = Anim(anim, "Wheel");
            game.wheelLightsAnimator = Anim(anim, "WheelLights");
            Anim(anim, "SpinButtonHolder");
            game.spinButton = Button(anim, "SpinButtonHolder/SpinButton", "spin_wheel");
            game.spinsNumberText = Text(anim, "SpinsNumberText");
            game.currentBetText = Text(anim, "CurrentBetText");
            game.addCoinsAnimator = Anim(anim, "AddCoins");
            game.addExpAnimator = Anim(anim, "AddExp");
            game.addSpinsAnimator = Anim(anim, "AddSpins");
            return game;
        }
    }
}
