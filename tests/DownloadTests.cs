/*
 * Checks how the game fetches a paid slot's level bundle from a content server. Each test copies
 * the stub content into a temporary folder and serves it over loopback HTTP with Python's
 * http.server. It points the game at that server through the CONTENT_SERVER variable and drives a
 * World through the casino menu. The server's stderr log is kept so tests can count requests per
 * path, and its files can be rewritten or deleted mid-test to change the served version or leave a
 * bundle missing. A port with no server behind it stands for having no connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace SlotTests
{
    // The content server as the README starts it, serving a copy of stubs/content on a free
    // loopback port.
    sealed class ContentServer : IDisposable
    {
        /// <summary>
        /// Picked when the object is built, before Start, so Url is usable on a server that is not
        /// yet running.
        /// </summary>
        public readonly int Port = FreePort();
        /// <summary>
        /// A fresh folder for each instance, so repeated or parallel tests do not share or edit one
        /// copy of the content.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "slot-content-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Everything http.server writes to stderr, including one log line per request; it is
        /// appended on another thread, so every read and append takes a lock on it.
        /// </summary>
        readonly StringBuilder requests = new StringBuilder();
        Process process;

        public ContentServer()
        {
            // Walks up the parent folders from the test binaries until one holds SlotGame.sln, the
            // root that contains stubs/content.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SlotGame.sln"))) root = Path.GetDirectoryName(root);
            string content = Path.Combine(root, "stubs", "content");
            // Copies every file and keeps its path relative to stubs/content, so tests can rewrite
            // versions or delete bundles without touching the source tree.
            foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(Dir, Path.GetRelativePath(content, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
        }

        public string Url { get { return "http://127.0.0.1:" + Port; } }

        // The folder of the level bundles and their versions.
        public string Levels { get { return Path.Combine(Dir, "content.example", "HiddenObjectsV2", "Android", SlotPlayer.Host.Identifier); } }

        public static int FreePort()
        {
            // Port 0 lets the OS pick an unused loopback port. The listener stops again at once,
            // so the port is free for the Python server, or, with no server started, refuses
            // connections.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public ContentServer Start()
        {
            var info = new ProcessStartInfo("python3", "-m http.server " + Port + " --bind 127.0.0.1 --directory " + Dir)
            {
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            process = Process.Start(info);
            // http.server logs each request to stderr as a line containing "GET /path HTTP/1.1",
            // which is what Served counts.
            process.ErrorDataReceived += (s, e) => { lock (requests) requests.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            // Standard output is read and thrown away so its pipe is drained and a full buffer
            // cannot stall the server.
            process.BeginOutputReadLine();
            // Polls the root until any HTTP response comes back; GetAsync throws on connection
            // failures or the 1 s timeout, not on error statuses. The filter retries while i <
            // 100, sleeping 100 ms each time, and rethrows the 101st failure, so Start fails after
            // roughly 10 s plus timeouts.
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(1) })
                for (int i = 0; ; i++)
                {
                    try
                    {
                        client.GetAsync(Url + "/").GetAwaiter().GetResult();
                        break;
                    }
                    catch (Exception) when (i < 100) { Thread.Sleep(100); }
                }
            // Returns itself so a test can create and start the server in one using statement.
            return this;
        }

        // How often the server was asked for the path: its log comes a little late, so this waits
        // (up to 5 s) for at least the count expected.
        public int Served(string path, int expected)
        {
            for (int i = 0; ; i++, Thread.Sleep(50))
                lock (requests)
                {
                    // Splitting on the quoted "GET path " with its trailing space counts only
                    // exact paths. For /a, a line with "GET /a HTTP/1.1" counts, while "GET /ab
                    // HTTP/1.1" does not. The number of pieces minus one is the number of matches.
                    int count = requests.ToString().Split("\"GET " + path + " ").Length - 1;
                    // Returns as soon as the expected count is reached. After 100 tries 50 ms
                    // apart it returns whatever count it has, so the assertion reports the real
                    // number.
                    if (count >= expected || i == 100) return count;
                }
        }

        public void Versions(int level3)
        {
            // Overwrites the served version list: Level3 gets the given version, while Level4,
            // Level5 and GameVersion stay at 1.
            File.WriteAllText(Path.Combine(Levels, "LevelsVersion.xml"),
                "<Levels GameVersion=\"1\"><Level name=\"Level3\" version=\"" + level3 + "\"/><Level name=\"Level4\" version=\"1\"/><Level name=\"Level5\" version=\"1\"/></Levels>");
        }

        public void Dispose()
        {
            // Dispose can run twice, as in the cache test: on the second call the process has
            // already exited, so only the wait and the delete repeat.
            if (process != null && !process.HasExited) process.Kill();
            process?.WaitForExit();
            // On a second call the folder is gone, and DirectoryNotFoundException is an
            // IOException, so it is ignored like a file that is still in use.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public class DownloadTests
    {
        // Level 21 opens the third casino and its slot.
        static Dictionary<string, object> Level21()
        {
            return new Dictionary<string, object> { { "PlayerLevel", 21 }, { "PlayerExperience", 210000 } };
        }

        static World Start(string server)
        {
            // Set before the World is built. The variable is process-wide, so each test sets its
            // own value.
            Environment.SetEnvironmentVariable("CONTENT_SERVER", server);
            return new World(1, null, Level21());
        }

        /// <summary>
        /// The bundle's path as it appears in the server log, matching the Levels folder under Dir.
        /// </summary>
        const string Bundle = "/content.example/HiddenObjectsV2/Android/" + SlotPlayer.Host.Identifier + "/Level3.unity3d";

        static World ToSlots(World w)
        {
            // Opens the third casino's slot list (index 2) and lets 2.5 s pass for it to show.
            return w.ToMenu().Run("LevelSelectManager SelectCasino 2", "wait 2.5");
        }

        [Fact]
        public void ThePaidSlotIsDownloadedOnceAndLaterOpensFromTheSavedVersion()
        {
            using (var server = new ContentServer().Start())
            using (World w = Start(server.Url))
            {
                ToSlots(w).Run("Slot3 SlotSelected");
                // A first choice with no saved version shows the downloading overlay at once.
                Assert.Contains("Canvas/Downloading: <Downloading>", w.Show());
                w.Run("wait 4");
                Assert.Equal("Level3", Engine.ActiveScene);
                // The saved value is the downloaded version; 1 is what the stub content serves for
                // Level3.
                Assert.Equal(1, w.SavedInt("Level3Downloaded"));

                w.Restart();
                ToSlots(w).Run("Slot3 SlotSelected");
                // With a saved version equal to the server's, no overlay appears and the bundle
                // request count stays at one.
                Assert.DoesNotContain("Downloading", w.Show());
                w.Run("wait 4");
                Assert.Equal("Level3", Engine.ActiveScene);
                Assert.Equal(1, server.Served(Bundle, 1));

                // With no server at all the saved version opens from the cache.
                server.Dispose();
                w.Restart();
                ToSlots(w).Run("Slot3 SlotSelected", "wait 4");
                Assert.Equal("Level3", Engine.ActiveScene);
            }
        }

        [Fact]
        public void WithoutTheServerTheNoInternetPopupShowsAndTheSlotsCanBeChosenAgain()
        {
            // A free port with nothing listening makes every request fail, as with no connection.
            using (World w = Start("http://127.0.0.1:" + ContentServer.FreePort()))
            {
                ToSlots(w).Run("Slot3 SlotSelected", "wait 1");
                Assert.Contains("popup Canvas/Popups/NoInternetConnectionPopup", w.Show());
                // After the failure the slot list stays usable: selection is allowed again and
                // every slot's animator is back to Idle.
                Assert.True(LevelSelectManager.levelSelectManager.canSelectLevel);
                foreach (Transform slot in LevelSelectManager.levelSelectManager.slotsSelectMenu.transform.Find("ScrollRect/ScrollObjectHolder"))
                    Assert.Equal("Idle", slot.GetChild(0).GetComponent<Animator>().state);
                w.Run("wait 4");
                Assert.Equal("MainMenu", Engine.ActiveScene);
                // A failed download saves no version, so the next choice tries again.
                Assert.False(w.Saved().ContainsKey("Level3Downloaded"));
                // A slot that needs no download still opens once the popup is closed.
                w.Run("LevelSelectManager CloseNoInternetConnectionPopup", "wait 1", "Slot1 SlotSelected", "wait 4");
                Assert.Equal("Level1", Engine.ActiveScene);
            }
            using (var server = new ContentServer().Start())
            using (World w = Start(server.Url))
            {
                // Here the server answers but the bundle is missing, which also ends in the
                // no-internet popup, without the downloading overlay.
                File.Delete(Path.Combine(server.Levels, "Level3.unity3d"));
                ToSlots(w).Run("Slot3 SlotSelected", "wait 1");
                Assert.Contains("popup Canvas/Popups/NoInternetConnectionPopup", w.Show());
                Assert.DoesNotContain("Downloading", w.Show());
                Assert.True(LevelSelectManager.levelSelectManager.canSelectLevel);
                w.Run("wait 4");
                Assert.Equal("MainMenu", Engine.ActiveScene);
            }
        }

        [Fact]
        public void AFirstChoiceReadsThePathChecksTheConnectionAndSavesTheServersVersion()
        {
            using (var server = new ContentServer())
            using (World w = Start(server.Url))
            {
                // The server comes up after the start: the path is read when the slot is chosen.
                w.Run("wait 1");
                // Version 3 is written before the server starts, so the saved 3 shows that the
                // version is read from the server when the slot is chosen.
                server.Versions(3);
                server.Start();
                ToSlots(w).Run("Slot3 SlotSelected");
                Assert.Contains("Canvas/Downloading: <Downloading>", w.Show());
                // The connection check is a request for this path sent to the content server.
                Assert.Equal(1, server.Served("/www.google.com/", 1));
                w.Run("wait 4");
                Assert.Equal(1, server.Served(Bundle, 1));
                Assert.Equal("Level3", Engine.ActiveScene);
                Assert.Equal(3, w.SavedInt("Level3Downloaded"));
            }
        }

        [Fact]
        public void TheSameVersionComesFromTheCacheAndANewerOneIsDownloadedAgain()
        {
            using (var server = new ContentServer().Start())
            using (World w = Start(server.Url))
            {
                // Downloads version 1, plays and returns to the menu, all in the same run.
                ToSlots(w).Run("Slot3 SlotSelected", "wait 4", "GameplayManager BackToSlotSelect", "wait 4");
                Assert.Equal("MainMenu", Engine.ActiveScene);
                // Deleting the served bundle proves the next choice does not fetch it: the version
                // is unchanged, so the level loads from the cache.
                File.Delete(Path.Combine(server.Levels, "Level3.unity3d"));
                w.Run("Slot3 SlotSelected");
                Assert.DoesNotContain("Downloading", w.Show());
                w.Run("wait 4");
                Assert.Equal("Level3", Engine.ActiveScene);
                Assert.Equal(1, server.Served(Bundle, 1));

                // Raising the version and putting a bundle back makes the next run's choice
                // download again, so the server sees a second request and version 2 is saved.
                server.Versions(2);
                File.WriteAllText(Path.Combine(server.Levels, "Level3.unity3d"), "Assets/Scenes/Level3.unity\n");
                w.Restart();
                ToSlots(w).Run("Slot3 SlotSelected");
                Assert.Contains("Canvas/Downloading: <Downloading>", w.Show());
                w.Run("wait 4");
                Assert.Equal("Level3", Engine.ActiveScene);
                Assert.Equal(2, w.SavedInt("Level3Downloaded"));
                Assert.Equal(2, server.Served(Bundle, 2));
            }
        }
    }
}
