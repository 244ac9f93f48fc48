/*
 * Covers the library and the colouring viewer on the sample server: listing by category, opening a
 * picture, tapping regions with the right and the wrong symbol, finishing a picture and its two
 * screenshots, a replay fired mid-fill, a broken cached bundle, and how the list reacts to
 * unlocking and to hiding completed pictures. Most tests start the server, boot, and then drive
 * the game through Click, TapRegion, ColourPicture and Engine.Run. They read results from scene
 * objects, RuntimeGameConfig, files under DataPath and the stub log.
 */
using System.IO;
using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class ColoringTests : TestGame
    {
        /// <summary>
        /// Starts the default server, boots, opens the picture with the given key and returns the
        /// booted game for further clicks.
        /// </summary>
        private GameStart OpenPicture(string key)
        {
            StartServer();
            var game = Boot();
            OpenPicture(game, key);
            return game;
        }

        // A saved screenshot is the signature, then a PNG.
        private static int ScreenshotWidth(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var signature = GameConstants.LodePngSignature.Length;
            Assert.Equal(GameConstants.LodePngSignature, bytes.Take(signature).ToArray());
            // The 2x2 size is only a placeholder: LoadImage replaces it with the decoded PNG's
            // size. It returns false if the bytes after the signature are not an image.
            var texture = new Texture2D(2, 2);
            Assert.True(texture.LoadImage(bytes.Skip(signature).ToArray()));
            return texture.width;
        }

        [Fact]
        public void LibraryListsTheCategoryAndOpensAPictureInTheViewer()
        {
            StartServer();
            var game = Boot();
            // The first listing holds img_cat and img_owl. img_rose belongs to the flowers
            // category, which is not the one shown at first.
            var listed = Object.FindObjectsOfType<UIImageItem>().Select(i => i.name).ToArray();
            Assert.Contains("img_cat", listed);
            Assert.Contains("img_owl", listed);
            Assert.DoesNotContain("img_rose", listed);

            game.Click("img_cat/_button");
            RunUntil(() => Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.Equal("img_cat", RuntimeGameConfig.ImageItemKey);
            // Symbol keys are sorted because FindObjectsOfType returns objects in no set order.
            Assert.Equal(new[] { "1", "2", "3" }, Object.FindObjectsOfType<UISymbolItem>().Select(s => s.SymbolItem.Key).OrderBy(k => k));
        }

        [Fact]
        public void ColouringEveryRegionCompletesThePictureAndSavesItsScreenshots()
        {
            var game = OpenPicture("img_cat");
            ColourPicture(game);
            Assert.All(Regions(), region => Assert.True(region.IsComplete, region.name));

            // Two files are expected per picture: img_cat.png at screen width and img_cat_s.png at
            // 256 pixels wide.
            var screenshots = Path.Combine(DataPath, "user_screenshots");
            RunUntil(() => File.Exists(Path.Combine(screenshots, "img_cat.png")) && File.Exists(Path.Combine(screenshots, "img_cat_s.png")));
            // Runs one more second after both files exist, before checking completion and the win
            // menu.
            Engine.Run(1f);
            Assert.True(RuntimeGameConfig.Instance.IsImageCompleted("img_cat"));
            Assert.True(Object.FindObjectOfType<UIWinMenu>().gameObject.activeInHierarchy);
            Assert.Equal(Screen.width, ScreenshotWidth(Path.Combine(screenshots, "img_cat.png")));
            Assert.Equal(256, ScreenshotWidth(Path.Combine(screenshots, "img_cat_s.png")));
        }

        // The replay started while a tapped region still fills: the picture still completes (the finish page is not held up).
        [Fact]
        public void PictureCompletesAfterAReplayStartedDuringAFill()
        {
            var game = OpenPicture("img_cat");
            game.Click("Symbol 1");
            // Resolves the signal bus from the scene's own container, so the replay signal reaches
            // the viewer scene.
            var bus = Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<Zenject.SignalBus>();
            TapRegion(game, Regions().First(r => r.Symbol.Key == "1"), 0f);
            // The replay is fired right after the tap, while that region is still filling.
            bus.Fire(new ColoringReplayPlaySignal());
            Engine.Run(5f);

            ColourPicture(game);
            RunUntil(() => RuntimeGameConfig.Instance.IsImageCompleted("img_cat"));
            Assert.True(RuntimeGameConfig.Instance.IsImageCompleted("img_cat"));
        }

        // A cached picture bundle that holds no picture is removed from the cache, so that the next open downloads it again.
        [Fact]
        public void CachedBundleWithoutAPictureIsRemovedFromTheCache()
        {
            StartServer();
            var game = Boot();
            var cached = Path.Combine(DataPath, "bundles", "images", "Android", "img_cat.bundle");
            Directory.CreateDirectory(Path.GetDirectoryName(cached));
            // The bundle file parses, but its img_cat asset has an empty component list. The test
            // waits for a popup line in the stub log and then expects the file to be gone.
            File.WriteAllText(cached, "{\"assets\": {\"img_cat\": {\"name\": \"img_cat\", \"components\": []}}}");

            game.Click("img_cat/_button");
            RunUntil(() => Stubs.StubLog.Lines.Any(l => l.StartsWith("[Popup]")));
            Assert.False(File.Exists(cached));
        }

        [Fact]
        public void TapOnARegionOfAnotherSymbolMissesAndProgressIsSaved()
        {
            var game = OpenPicture("img_cat");
            game.Click("Symbol 1");
            var other = Regions().First(r => r.Symbol.Key == "2");
            // Symbol 1 is selected, so tapping a region of symbol 2 is a miss: the region stays
            // incomplete and the miss sound is logged.
            TapRegion(game, other);
            Assert.False(other.IsComplete);
            Assert.Contains("[Audio] play hitMissed (one shot)", Stubs.StubLog.Lines);

            var region = Regions().First(r => r.Symbol.Key == "1");
            TapRegion(game, region);
            // Waits for two things: the region's fill to end and the progress file to exist.
            RunUntil(() => region.IsComplete && File.Exists(Path.Combine(DataPath, "progress", "img_cat.save")));
            Assert.True(RuntimeGameConfig.Instance.IsImageInprogress("img_cat"));
            Assert.True(File.Exists(Path.Combine(DataPath, "progress", "img_cat.save")));
        }

        // A category button lists its pictures (tapping the one shown changes nothing); a picture opens with its category.
        [Fact]
        public void CategoryButtonListsItsPicturesAndOpensOneWithItsCategory()
        {
            StartServer();
            var game = Boot();
            game.Click("Categories/flowers");
            Engine.Run(0.5f);
            Assert.Equal(new[] { "img_rose" }, Listed());
            game.Click("Categories/animals");
            Engine.Run(0.5f);
            Assert.Equal(new[] { "img_cat", "img_owl" }, Listed());
            // The log is cleared so that only the repeated tap on the category already shown is
            // checked for a category_opened event.
            Stubs.StubLog.Clear();
            game.Click("Categories/animals");
            Assert.DoesNotContain(Stubs.StubLog.Lines, l => l.Contains("category_opened"));

            game.Click("Categories/flowers");
            // Waits for the rose item's preview texture to load before opening the picture.
            RunUntil(() => GameStart.FindByPath("img_rose").GetComponentInChildren<UnityEngine.UI.RawImage>().texture != null);
            OpenPicture(game, "img_rose");
            // The event's source and category_id both name the category the picture was opened
            // from.
            Assert.Contains("[Firebase] event coloring_start {image_id=img_rose, source=flowers, category_id=flowers}", Stubs.StubLog.Lines);
        }

        [Fact]
        public void LibraryShowsABonusPictureOnceUnlockedAndHidesCompletedOnesWhenTheSettingIsOn()
        {
            StartServer();
            var game = Boot();
            var config = RuntimeGameConfig.Instance;
            var bus = Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<Zenject.SignalBus>();
            game.Click("Categories/flowers");
            Engine.Run(0.5f);
            Assert.Equal(new[] { "img_rose" }, Listed());

            // Unlocking alone does not relist the library; the CheckUnlockedImageSignal is what
            // makes it add img_bonus.
            config.UnlockImage("img_bonus", "test");
            bus.Fire(new CheckUnlockedImageSignal());
            Engine.Run(0.5f);
            Assert.Equal(new[] { "img_bonus", "img_rose" }, Listed());

            // Marks img_rose completed directly in the saved progress. With HideCompleted set and
            // the toggle signal fired, only img_bonus remains.
            config.ProgressImagesGlobal.Images["img_rose"] = new Briralix.Ixvatec.Management.GameConfig.ProgressImagesGlobalModel.SavedImageModel { Completed = true };
            config.Settings.HideCompleted = true;
            bus.Fire(new HideCompletedToggleSignal(true));
            Engine.Run(0.5f);
            Assert.Equal(new[] { "img_bonus" }, Listed());
        }

        // Relisted three times while the settings page hides it (hide completed on, off, on), the library shows the last list.
        [Fact]
        public void LibraryRelistedWhileHiddenShowsTheLastList()
        {
            StartServer();
            var game = Boot();
            RuntimeGameConfig.Instance.ProgressImagesGlobal.Images["img_cat"] = new Briralix.Ixvatec.Management.GameConfig.ProgressImagesGlobalModel.SavedImageModel { Completed = true };
            game.Click("UIMainTabBar/_settingsButton");
            // Three taps flip the setting an odd number of times, so hide completed ends up on.
            for (var i = 0; i < 3; i++)
            {
                game.Click("_hideCompletedToggler/_button");
                Engine.Run(1f);
            }

            game.Click("UIMainTabBar/_libraryButton");
            Engine.Run(1f);
            Assert.True(RuntimeGameConfig.Instance.Settings.HideCompleted);
            // img_cat was marked completed, so only img_owl is left in the list.
            Assert.Equal(new[] { "img_owl" }, Listed());
        }

        private static string[] Listed()
        {
            // Keeps only items whose parent is named _content and sorts them by name. Items under
            // any other parent, and the order FindObjectsOfType returns, do not affect the result.
            return Object.FindObjectsOfType<UIImageItem>().Where(i => i.transform.parent.name == "_content").Select(i => i.name).OrderBy(n => n).ToArray();
        }
    }
}
