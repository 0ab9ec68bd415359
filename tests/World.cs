/*
 * Builds a fresh game for each test in its own temporary folder and PlayerPrefs file, with the
 * default game data changed as the test asks. Tests send console commands through Run, read what
 * those commands printed with Logged, and read saved values back from the prefs file. Restart
 * quits and starts a new Host on the same file, so saved values carry into the next run. Tests run
 * one at a time because the engine and the CONTENT_SERVER setting are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using SlotPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SlotTests
{
    // A fresh game through the player's own host and builders, with its own PlayerPrefs file.
    public sealed class World : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "slot-tests-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public Host Host { get; private set; }
        readonly int seed;
        /// <summary>
        /// Applied to newly loaded game data on each Start, so a restarted game gets the same
        /// changes.
        /// </summary>
        readonly Action<GameData> changeData;

        public string PrefsPath { get { return Path.Combine(Dir, "prefs.json"); } }

        // saved: PlayerPrefs values as a previous run would have left them.
        public World(int seed = 1, Action<GameData> data = null, Dictionary<string, object> saved = null)
        {
            this.seed = seed;
            changeData = data;
            Directory.CreateDirectory(Dir);
            // Written before the host starts, so it reads these values as an earlier run's save.
            if (saved != null) File.WriteAllText(PrefsPath, JsonSerializer.Serialize(saved));
            Start();
        }

        void Start()
        {
            GameData gameData = GameData.Load(GameData.DefaultPath);
            changeData?.Invoke(gameData);
            Host = new Host(PrefsPath, Output, seed, gameData);
            Host.Start();
        }

        // Quits and starts again on the same saved file.
        public void Restart()
        {
            Run("quit");
            Start();
        }

        public World Run(params string[] commands)
        {
            Host.Run(commands);
            return this;
        }

        public string Log { get { return Output.ToString(); } }

        // What the log gained while the commands ran.
        public string Logged(params string[] commands)
        {
            // Log offset before the commands. For example, if the log is 120 characters long, only
            // the text after character 120 is returned.
            int from = Output.GetStringBuilder().Length;
            Run(commands);
            return Output.ToString().Substring(from);
        }

        public string Show(string objectName = null)
        {
            return Logged(objectName == null ? "show" : "show " + objectName);
        }

        public World ToMenu()
        {
            return Run("wait 7");
        }

        // From the casino screen into the slot's level (slot 1 is in casino 1).
        public World ToLevel(int slot = 1)
        {
            // Casino indexes start at zero, so slot 1 selects casino 0 and then Slot1.
            return ToMenu().Run("LevelSelectManager SelectCasino " + (slot - 1), "wait 2.5", "Slot" + slot + " SlotSelected", "wait 4");
        }

        public Dictionary<string, JsonElement> Saved()
        {
            // Flushes PlayerPrefs first so the file holds the current values.
            PlayerPrefs.Save();
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(PrefsPath));
        }

        public int SavedInt(string key)
        {
            return Saved()[key].GetInt32();
        }

        public void Dispose()
        {
            // Clears a server that a test may have set, so it does not reroute later tests.
            Environment.SetEnvironmentVariable("CONTENT_SERVER", null);
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
