/*
 * Builds a fresh game world for each instance and drives it one text command at a time. The
 * constructor resets the scripts' static fields, clears Build's registries, resets the Engine and
 * registers the scenes, and Start then loads the splash scene. Execute handles the built-in
 * commands and otherwise treats a line as object, method and an optional argument, passed on by
 * reflection or SendMessage. Key presses, resume, scroll and sent messages are each followed by
 * one Engine.Frame. Show prints the active hierarchy, filtered through Build's Popups, Watched and
 * VisibleWhen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SlotPlayer
{
    // Does Unity's part for the game's scripts: the player settings, the scenes, the frame loop,
    // and the user's taps, keys and native messages, one command a line.
    public sealed class Host
    {
        public const string Identifier = "com.example.slots";

        /// <summary>
        /// Snapshot of the settable static fields of the scripts' assembly. The first Host takes it
        /// once per process and all later ones share it.
        /// </summary>
        static Dictionary<FieldInfo, object> initialStatics;

        public readonly GameData Data;
        readonly TextWriter output;

        // A fresh world: the scripts' static state as at a new start, a new engine, the scenes.
        public Host(string prefsPath, TextWriter output, int seed, GameData data = null)
        {
            this.output = output;
            Data = data ?? GameData.Load(GameData.DefaultPath);
            // Statics go back to their start values and the registries are emptied before
            // Scenes.Register, so nothing from an earlier world carries into this one.
            RestoreStatics();
            Build.Clear();
            Engine.Out = output;
            Engine.Reset(prefsPath, seed);
            Application.identifier = Identifier;
            Camera.main.aspect = 16f / 9f;
            Scenes.Register(Data);
        }

        static void RestoreStatics()
        {
            Assembly scripts = typeof(GameplayManager).Assembly;
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                foreach (Type t in scripts.GetTypes())
                {
                    // Running each static constructor first makes the snapshot hold initialised
                    // values rather than defaults.
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    // Constants and readonly fields are left out of the snapshot and never reset.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                }
            }
            foreach (KeyValuePair<FieldInfo, object> pair in initialStatics) pair.Key.SetValue(null, pair.Value);
        }

        public void Start()
        {
            Engine.LoadScene("Splash");
        }

        public void Run(params string[] commands)
        {
            foreach (string command in commands) Execute(command);
        }

        public void Execute(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped, and so is every command once the
            // game has quit.
            if (line.Length == 0 || line.StartsWith("#") || Engine.HasQuit) return;
            // Splits into at most three words, so "Obj Method a b" gives Obj, Method and "a b".
            // rest is everything after the first word, so "wait 2.5" gives "2.5".
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(parts[0].Length).Trim();
            switch (parts[0])
            {
                case "wait":
                    // Numbers use the invariant culture, so 0.5 parses in any locale; a malformed
                    // number throws out of Execute.
                    Engine.RunFor(double.Parse(rest, CultureInfo.InvariantCulture));
                    return;
                case "key":
                    // The word must name a KeyCode member, as in "key Escape". One frame follows
                    // so the scripts see the press.
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                    Engine.Frame();
                    return;
                case "show":
                    Show(rest.Length == 0 ? null : rest);
                    return;
                case "pause":
                    // Pause runs no frame. Resume runs one, so the scripts update once before the
                    // next command.
                    Engine.Pause(true);
                    return;
                case "resume":
                    Engine.Pause(false);
                    Engine.Frame();
                    return;
                case "quit":
                    Application.Quit();
                    return;
                case "scroll":
                    Scroll(float.Parse(rest, CultureInfo.InvariantCulture));
                    Engine.Frame();
                    return;
            }
            // Any other line needs at least an object and a method name.
            if (parts.Length < 2)
            {
                output.WriteLine("[player] unknown command: " + line);
                return;
            }
            Send(parts[0], parts[1], parts.Length > 2 ? parts[2] : null);
            Engine.Frame();
        }

        // A tap, an animation event or a native message: the method by name on the active object.
        void Send(string objectName, string method, string arg)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null)
            {
                output.WriteLine("[player] no active object " + objectName);
                return;
            }
            object value = null;
            // The first component with a matching method decides the call. A method with more than
            // one parameter goes to Call, and one with exactly one parameter has the argument
            // converted, enums by member name. A method without parameters leaves value null. A
            // missing argument for a value type or an enum fails conversion and is reported, not
            // sent.
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null && m.GetParameters().Length > 1)
                {
                    Call(mb, m, arg);
                    return;
                }
                if (m == null || m.GetParameters().Length != 1) continue;
                Type type = m.GetParameters()[0].ParameterType;
                try
                {
                    value = type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    output.WriteLine("[player] " + method + " takes a " + type.Name + ", not '" + arg + "'");
                    return;
                }
                break;
            }
            // SendMessage then reaches each component on the object that has the method, and every
            // one gets the same converted value.
            go.SendMessage(method, value);
        }

        // A method of several parameters, as the scripts' own callers would call it: ARG's words
        // in order, the last one taking the rest of the line.
        void Call(MonoBehaviour mb, MethodInfo m, string arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            // Splits into as many words as there are parameters, the last taking the remainder:
            // for (int, string) the argument "3 big win" gives 3 and "big win". Too few words fail
            // the indexing and are reported.
            string[] words = (arg ?? string.Empty).Split(' ', ps.Length, StringSplitOptions.RemoveEmptyEntries);
            object[] values = new object[ps.Length];
            try
            {
                for (int i = 0; i < ps.Length; i++)
                    values[i] = Convert.ChangeType(words[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                output.WriteLine("[player] " + m.Name + " takes " + ps.Length + " values, not '" + arg + "'");
                return;
            }
            try
            {
                m.Invoke(mb, values);
            }
            catch (TargetInvocationException e)
            {
                // Exceptions thrown inside the method become an [exception] line, so one failing
                // call does not end the run.
                output.WriteLine("[exception] " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        // A flick of the scene's scroll list (the menu's slots) at that horizontal speed.
        void Scroll(float speed)
        {
            // Only the first scroll list found is flicked, and only horizontally.
            var scrollRect = (ScrollRect)UnityEngine.Object.FindObjectOfType(typeof(ScrollRect));
            if (scrollRect == null) output.WriteLine("[player] nothing to scroll");
            else scrollRect.velocity = new Vector2(speed, 0f);
        }

        public void Show(string objectName)
        {
            output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            if (objectName == null)
            {
                foreach (GameObject root in Engine.Roots()) Print(root, false);
                return;
            }
            GameObject go = GameObject.Find(objectName);
            if (go == null)
            {
                output.WriteLine("[player] no active object " + objectName);
                return;
            }
            Print(go, true);
            // Local position, at most two decimals: 12.345 prints as 12.35 and 3.0 as 3.
            Vector3 at = go.transform.localPosition;
            output.WriteLine(PathOf(go) + ": at " + at.x.ToString("0.##", CultureInfo.InvariantCulture) + ", " + at.y.ToString("0.##", CultureInfo.InvariantCulture));
        }

        void Print(GameObject go, bool detailed)
        {
            // An inactive object, or one whose VisibleWhen rule is false, is skipped together with
            // all its children.
            if (!go.activeInHierarchy) return;
            if (Build.VisibleWhen.TryGetValue(go, out Func<bool> visible) && !visible()) return;
            string path = PathOf(go);
            if (Build.Popups.Contains(go)) output.WriteLine("popup " + path);
            if (go.GetComponent<Text>() is Text text && text.enabled && text.text.Length > 0)
                output.WriteLine(path + ": \"" + text.text + "\"");
            // Partial fills are marked, so a fill of 0.25 adds " fill 0.25".
            if (go.GetComponent<Image>() is Image image && image.enabled && image.sprite != null)
                output.WriteLine(path + ": [" + image.sprite.name + "]" + (image.fillAmount < 1f ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
            // States print for the shown object or for watched animators, except empty, Idle and
            // Invisible, which count as nothing to see.
            if (go.GetComponent<Animator>() is Animator anim && (detailed || Build.Watched.Contains(anim))
                && anim.state.Length > 0 && anim.state != "Idle" && anim.state != "Invisible")
                output.WriteLine(path + ": <" + anim.state + ">");
            // Playing audio and disabled buttons are printed only when a single object is shown.
            if (detailed && go.GetComponent<AudioSource>() is AudioSource audio && audio.isPlaying)
                output.WriteLine(path + ": playing, volume " + audio.volume.ToString("0.00", CultureInfo.InvariantCulture));
            if (detailed && go.GetComponent<Button>() is Button button && !button.interactable)
                output.WriteLine(path + ": (not interactable)");
            foreach (Transform child in go.transform) Print(child.gameObject, detailed);
        }

        static string PathOf(GameObject go)
        {
            var path = new StringBuilder(go.name);
            // Prepends each ancestor, giving a full path such as Canvas/Popups/BigWinHolder.
            for (Transform t = go.transform.parent; t != null; t = t.parent) path.Insert(0, t.name + "/");
            return path.ToString();
        }
    }
}
