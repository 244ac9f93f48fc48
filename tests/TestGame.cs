using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each test boots the game from a clean engine, with its own persistent data folder.
    public abstract class TestGame : IDisposable
    {
        protected readonly string DataPath;
        private Process _server;

        /// <summary>
        /// Resets the engine first, so nothing carries over from the previous test. Each test gets
        /// a folder named by a new GUID, and the game's persistent data path points there.
        /// </summary>
        protected TestGame()
        {
            ResetProcess();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            // Only the port is chosen here; nothing listens on it until StartServer.
            Server = "http://127.0.0.1:" + FreePort();
        }

        // The content server the game is pointed at (started only by StartServer).
        protected string Server { get; private set; }

        protected static string ServerData => Path.Combine(AppContext.BaseDirectory, "data");

        // Starts the server stand-in on Server, with a copy of its sample data whose server list names Server
        // (or with the given data folder).
        protected void StartServer(string dataFolder = null)
        {
            // By default the server list names only Server.
            if (dataFolder == null)
            {
                dataFolder = CopyServerData(Server);
            }

            var port = new Uri(Server).Port;
            _server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(AppContext.BaseDirectory, "GameServerStub.dll")}\" {port} \"{dataFolder}\"")
            {
                RedirectStandardOutput = true
            });
            // Blocks until the stub prints its first line, so the game never calls before the
            // server is up.
            _server.StandardOutput.ReadLine();
        }

        protected string CopyServerData(params string[] servers)
        {
            var data = Path.Combine(DataPath, "server");
            foreach (var file in Directory.GetFiles(ServerData, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(data, Path.GetRelativePath(ServerData, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }

            // The servers are written in the given order, which is the order the game tries them.
            File.WriteAllText(Path.Combine(data, "db", "servers.json"), "{\"servers\":[\"" + string.Join("\",\"", servers) + "\"]}");
            return data;
        }

        protected void StopServer()
        {
            // Does nothing when no server runs, so Dispose can call it after a test already has.
            if (_server == null) return;
            _server.Kill();
            _server.WaitForExit();
            _server = null;
        }

        protected static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the caller can
            // use it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Boots the game against Server; a new player accepts the terms of use.
        protected GameStart Boot()
        {
            var game = GameStart.Boot(config => config.DefaultServer = Server);
            // A returning player goes straight to Menu without the terms window, so either one
            // ends the wait.
            RunUntil(() => GameStart.FindByPath("UIGdprWindow/_acceptButton") != null || SceneManager.GetActiveScene().name == "Menu");
            if (SceneManager.GetActiveScene().name != "Menu")
            {
                game.Click("UIGdprWindow/_acceptButton");
            }

            RunUntil(() => SceneManager.GetActiveScene().name == "Menu");
            // Skipped when no server is running, since no previews can arrive.
            if (_server != null)
            {
                // the library's previews come from the server
                RunUntil(() => UnityEngine.Object.FindObjectsOfType<Briralix.Ixvatec.UIImageItem>()
                    .Where(i => i.transform.parent.name == "_content")
                    .All(i => i.GetComponentInChildren<UnityEngine.UI.RawImage>().texture != null));
            }

            Engine.Run(1f);
            return game;
        }

        // Runs frames until the condition holds: at least 20 simulated seconds, and while background work (downloads,
        // file tasks) is slow, up to 60 seconds of wall-clock time.
        protected static void RunUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            for (var i = 0; !condition(); i++)
            {
                // The first 1200 frames run at full speed, at least 20 simulated seconds. After
                // that each frame sleeps 5 ms until 60 seconds of wall clock pass. On timeout the
                // method returns quietly and the caller's assertion fails.
                if (i >= 1200)
                {
                    if (clock.Elapsed.TotalSeconds > 60) return;
                    System.Threading.Thread.Sleep(5);
                }

                Engine.Step();
            }
        }

        // Opens a library picture and waits for the viewer's symbols.
        protected static void OpenPicture(GameStart game, string key)
        {
            game.Click(key + "/_button");
            RunUntil(() => UnityEngine.Object.FindObjectsOfType<Briralix.Ixvatec.UISymbolItem>().Length > 0);
            Engine.Run(1f);
        }

        // The regions of the picture in the viewer, by name.
        protected static Briralix.Ixvatec.LayerImageItem[] Regions()
        {
            // Only regions with a symbol, sorted by name so the order is the same every run.
            return UnityEngine.Object.FindObjectsOfType<Briralix.Ixvatec.LayerImageItem>().Where(i => i.Symbol != null).OrderBy(i => i.name).ToArray();
        }

        protected static Briralix.Ixvatec.LayerImageItem Region(string name) => Regions().Single(r => r.name == name);

        // The player's count of a booster.
        protected static uint BoosterCount(GameEnums.SymbolItems item)
        {
            // A booster the player never had counts as 0.
            RuntimeGameConfig.Instance.Boosters.TryGetValue(item, out var count);
            return count;
        }

        // A touch at the region's point on the screen, then the given simulated time.
        protected static void TapRegion(GameStart game, Briralix.Ixvatec.LayerImageItem region, float settle = 0.5f)
        {
            // Taps use screen coordinates, so the region's world position is projected through the
            // main camera.
            var point = Camera.main.WorldToScreenPoint(region.transform.position);
            game.Tap(new Vector2(point.x, point.y));
            Engine.Run(settle);
        }

        // Colours every region, symbol by symbol, each tap waited until its region fills.
        protected static void ColourPicture(GameStart game)
        {
            // Symbols go in key order, each selected by its button before its regions are tapped.
            foreach (var symbol in Regions().GroupBy(r => r.Symbol.Key).OrderBy(g => g.Key))
            {
                game.Click("Symbol " + symbol.Key);
                foreach (var region in symbol)
                {
                    TapRegion(game, region);
                    RunUntil(() => region.IsComplete);
                }
            }
        }

        protected void Restart(GameStart game)
        {
            game.Quit();
            ResetProcess();
        }

        // The engine, the contexts and the game's statics as a new process starts them.
        private static void ResetProcess()
        {
            // Both private static fields must exist under these names, or GetField returns null
            // and SetValue throws.
            Engine.Reset();
            ProjectContext.Reset();
            RuntimeGameConfig.IsInitialized = false;
            RuntimeGameConfig.Server = null;
            RuntimeGameConfig.CategoryItemKey = null;
            RuntimeGameConfig.ViewMode = default;
            // AdsManager keeps in statics that it set up the ads SDK
            foreach (var field in new[] { "_isInitialize", "_isInitialized" })
            {
                typeof(Briralix.AdsManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
        }

        protected static T Resolve<T>()
        {
            return ProjectContext.Instance.Container.Resolve<T>();
        }

        protected string SavePath(string fileName) => Path.Combine(DataPath, "data", fileName);

        public virtual void Dispose()
        {
            StopServer();
            ResetProcess();
            try
            {
                // An IOException while deleting the folder is ignored, so a file still held open
                // does not fail the test.
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
