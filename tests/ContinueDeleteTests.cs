/*
 * Tests the menu a picture opens when it is tapped again in the library after work on it: continue
 * for a picture in progress, restart for a finished one, and delete. OpenCat boots and opens
 * img_cat. StartCatAndSelectItAgain colours one region and goes back through
 * BackToLibraryAndSelectCat. AwaitViewer waits until the viewer is back with its symbols.
 */
using System.IO;
using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // A picture in progress or finished, opened again from the library: continue, restart or delete it.
    public class ContinueDeleteTests : TestGame
    {
        private GameStart OpenCat()
        {
            StartServer();
            var game = Boot();
            OpenPicture(game, "img_cat");
            return game;
        }

        // Leaves the viewer by the given button and taps the picture in the library again: its menu opens.
        private void BackToLibraryAndSelectCat(GameStart game, string backButton)
        {
            game.Click(backButton);
            // Waits for the menu scene, the picture's button and the small screenshot, so the
            // library item has a preview before it is tapped.
            RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && GameStart.FindByPath("img_cat/_button") != null
                && File.Exists(Path.Combine(DataPath, "user_screenshots", "img_cat_s.png")));
            Engine.Run(2f);
            game.Click("img_cat/_button");
            Engine.Run(2f);
        }

        // One region of symbol 1 coloured, then back to the library; returns that region's name.
        private string StartCatAndSelectItAgain(GameStart game)
        {
            game.Click("Symbol 1");
            var region = Regions().First(r => r.Symbol.Key == "1");
            // Keeps the name rather than the region, because the region objects are rebuilt when
            // the picture opens again.
            var name = region.name;
            TapRegion(game, region);
            RunUntil(() => region.IsComplete);
            // Waits for the save file separately after the fill ends, before leaving the viewer.
            RunUntil(() => File.Exists(Path.Combine(DataPath, "progress", "img_cat.save")));
            BackToLibraryAndSelectCat(game, "UIViewerMenu/_backButton");
            return name;
        }

        private static void AwaitViewer()
        {
            RunUntil(() => SceneManager.GetActiveScene().name == "Main" && Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Engine.Run(2f);
        }

        [Fact]
        public void ContinueRefillsTheColouredRegions()
        {
            var game = OpenCat();
            var coloured = StartCatAndSelectItAgain(game);
            // A picture in progress offers continue but no restart.
            Assert.Null(GameStart.FindByPath("UIWinMenu/_restartButton"));

            Assert.True(game.Click("UIWinMenu/_continueButton"));
            AwaitViewer();
            Assert.Equal("img_cat", RuntimeGameConfig.ImageItemKey);
            // After continuing, only the one region coloured before is complete again.
            Assert.Equal(new[] { coloured }, Regions().Where(r => r.IsComplete).Select(r => r.name));
            Assert.Equal(GameEnums.ImageColoringMode.Coloring, RuntimeGameConfig.ImageColoringMode);
        }

        [Fact]
        public void RestartOpensAFinishedPictureBlank()
        {
            var game = OpenCat();
            ColourPicture(game);

            RunUntil(() => File.Exists(Path.Combine(DataPath, "user_screenshots", "img_cat_s.png")));
            Engine.Run(5f);
            BackToLibraryAndSelectCat(game, "UIWinMenu/_closeButton");
            // A finished picture offers restart but no continue.
            Assert.Null(GameStart.FindByPath("UIWinMenu/_continueButton"));

            Assert.True(game.Click("UIWinMenu/_restartButton"));
            AwaitViewer();
            Assert.NotEmpty(Regions());
            Assert.DoesNotContain(Regions(), r => r.IsComplete);
            Assert.Contains(Stubs.StubLog.Lines, l => l.Contains("coloring_restarted"));
        }

        [Fact]
        public void DeleteRemovesTheProgressAndTheLibraryShowsTheDefaultPreview()
        {
            var game = OpenCat();
            StartCatAndSelectItAgain(game);
            var preview = GameStart.FindByPath("img_cat/Image").GetComponent<RawImage>();
            // Before deletion the preview is the screenshot, which is as wide as the screen.
            Assert.Equal(Screen.width, preview.texture.width);

            Assert.True(game.Click("UIWinMenu/_deleteButton"));
            Assert.True(game.Click("UIDeleteImageWindow/_deleteButton"));
            // Waits until the preview changes to a texture that is not screen-wide. The default
            // preview is expected to be 32 pixels wide. The progress file, both screenshots and
            // the cached bundle must all be gone.
            RunUntil(() => preview.texture != null && preview.texture.width != Screen.width);
            Engine.Run(1f);
            Assert.False(Resolve<RuntimeGameConfig>().IsImageWorkedOn("img_cat"));
            Assert.False(File.Exists(Path.Combine(DataPath, "progress", "img_cat.save")));
            Assert.False(File.Exists(Path.Combine(DataPath, "user_screenshots", "img_cat.png")));
            Assert.False(File.Exists(Path.Combine(DataPath, "user_screenshots", "img_cat_s.png")));
            Assert.False(File.Exists(Path.Combine(DataPath, "bundles", "images", "Android", "img_cat.bundle")));
            Assert.Equal(32, preview.texture.width);
            Assert.Null(GameStart.FindByPath("UIDeleteImageWindow/_deleteButton"));
        }
    }
}
