using System.IO;
using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Tests
{
    // The win screen of a picture just completed: replay, share, watermark, next picture, back to the library.
    public class WinMenuTests : TestGame
    {
        private GameStart CompleteCat(bool subscribed = false)
        {
            // Set before boot so the store already reports the subscription when the game starts.
            if (subscribed) FakeStore.MarkOwned("premium_subscription_week");
            StartServer();
            var game = Boot();
            game.Click("img_cat/_button");
            Complete(game, "img_cat");
            return game;
        }

        // Waits for the viewer of the picture, colours every region, waits for the win screen's screenshots and replay.
        private void Complete(GameStart game, string key)
        {
            // The key alone is set before the viewer is built. Symbol items existing means the
            // palette is ready for colouring.
            RunUntil(() => RuntimeGameConfig.ImageItemKey == key && Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Engine.Run(1f);
            ColourPicture(game);

            // The screenshot file and the recorder stop are both awaited because later steps read
            // the screenshot and play the replay.
            RunUntil(() => File.Exists(Path.Combine(DataPath, "user_screenshots", key + "_s.png"))
                && Stubs.StubLog.Lines.Any(l => l.StartsWith("[VideoRecorder] stop")));
            Engine.Run(1f);
            Assert.True(RuntimeGameConfig.Instance.IsImageCompleted(key));
        }

        /// <summary>
        /// Resolved on each call, so after a scene load it gives the new scene's bus.
        /// </summary>
        private static SignalBus SceneSignals() => Object.FindObjectOfType<SceneContext>().Container.Resolve<SignalBus>();

        [Fact]
        public void ReplayRunsToItsEndAndLeavesThePictureComplete()
        {
            var game = CompleteCat();
            int played = 0, finished = 0;
            // Subscribed after completion, so only signals from the replay are counted. One of
            // each means it started once and ran to its end.
            SceneSignals().Subscribe<ColoringReplayPlaySignal>(() => played++);
            SceneSignals().Subscribe<ColoringReplayFinishSignal>(() => finished++);

            Assert.True(game.Click("UIWinMenu/_replayButton"));
            RunUntil(() => finished > 0);
            Assert.Equal((1, 1), (played, finished));
            Assert.All(Regions(), r => Assert.True(r.IsComplete));
        }

        [Fact]
        public void ShareSendsThePhotoToTheShareSheet()
        {
            var game = CompleteCat();
            Assert.True(game.Click("UIWinMenu/_nativeShareButton/_button"));
            RunUntil(() => Stubs.StubLog.Lines.Any(l => l.StartsWith("[Share]")));
            Assert.Contains(Stubs.StubLog.Lines, l => l.StartsWith("[ActionSheet]") && l.EndsWith("-> Photo"));
            var jpg = Path.Combine(DataPath, "user_screenshots", "img_cat.jpg");
            Assert.Contains(Stubs.StubLog.Lines, l => l.StartsWith("[Share] share image/jpeg") && l.Contains(jpg));
            Assert.True(new FileInfo(jpg).Length > 0);
        }

        [Fact]
        public void WatermarkClickOpensThePaidBanner()
        {
            var game = CompleteCat();
            Assert.True(game.Click("UIWinMenu/_watermark/_button"));
            Engine.Run(1f);
            Assert.Contains(Object.FindObjectsOfType<UIPaidBanner>(), b => b.gameObject.activeInHierarchy);
        }

        // Back from the win screen or the viewer: the library's item shows the player's screenshot, not the server's 32px one.
        [Theory]
        [InlineData("UIWinMenu/_closeButton")]
        [InlineData("UIViewerMenu/_backButton")]
        public void BackReturnsToTheLibraryWithTheNewPreview(string button)
        {
            var game = CompleteCat();
            Assert.True(game.Click(button));
            // The image may not exist yet, hence the null check. A width equal to the screen's
            // tells the player's screenshot apart from the server's 32px preview.
            RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && GameStart.FindByPath("img_cat/Image") != null
                && GameStart.FindByPath("img_cat/Image").GetComponent<RawImage>().texture?.width == Screen.width);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(Screen.width, GameStart.FindByPath("img_cat/Image").GetComponent<RawImage>().texture.width);
        }

        // Next after the cat is the newer owl of its category (update-date order, wrapping); premium: its banner, no viewer.
        [Fact]
        public void NextPictureIsThePremiumOwlWhoseBannerOpensWithoutSubscription()
        {
            var game = CompleteCat();
            Assert.True(game.Click("UIWinMenu/_nextButton"));
            RunUntil(() => Object.FindObjectsOfType<UIPremiumImageBanner>().Any(b => b.gameObject.activeInHierarchy));
            Assert.Contains(Object.FindObjectsOfType<UIPremiumImageBanner>(), b => b.gameObject.activeInHierarchy);
            Engine.Run(2f);
            // The key is still the cat's, so no viewer opened for the owl.
            Assert.Equal("img_cat", RuntimeGameConfig.ImageItemKey);
        }

        // With a subscription the owl opens in the viewer; after it, the completed cat is skipped and the next category's
        // newest picture (the rose) follows.
        [Fact]
        public void WithSubscriptionNextOpensTheOwlThenSkipsTheCompletedCatToTheFlowers()
        {
            var game = CompleteCat(true);
            // A destroyed Unity object compares equal to null, so waiting for this reference to
            // become null waits for the old win screen to go.
            var oldMenu = Object.FindObjectOfType<UIWinMenu>();
            Assert.True(game.Click("UIWinMenu/_nextButton"));
            RunUntil(() => oldMenu == null);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Complete(game, "img_owl");

            oldMenu = Object.FindObjectOfType<UIWinMenu>();
            Assert.True(game.Click("UIWinMenu/_nextButton"));
            RunUntil(() => oldMenu == null && Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            // The cat is already completed, so next passes over it into the flowers category.
            Assert.Equal("img_rose", RuntimeGameConfig.ImageItemKey);
            Assert.Equal("flowers", RuntimeGameConfig.CategoryItemKey);
        }

        // Back from a picture opened by next leads to the menu's library, not to the viewer again.
        [Fact]
        public void BackFromThePictureOpenedByNextReturnsToTheLibrary()
        {
            var game = CompleteCat(true);
            var oldMenu = Object.FindObjectOfType<UIWinMenu>();
            Assert.True(game.Click("UIWinMenu/_nextButton"));
            RunUntil(() => oldMenu == null && Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Engine.Run(1f);

            Assert.True(game.Click("UIViewerMenu/_backButton"));
            // The cat's library button exists only in the menu, so its presence means the library
            // is shown again.
            RunUntil(() => GameStart.FindByPath("img_cat/_button") != null);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        // A suggested picture under the win screen opens in the viewer.
        [Fact]
        public void SuggestedPictureOpensInTheViewer()
        {
            var game = CompleteCat();
            var oldMenu = Object.FindObjectOfType<UIWinMenu>();
            Assert.True(game.Click("Win/img_daily_nov/_button"));
            RunUntil(() => oldMenu == null && Object.FindObjectsOfType<UISymbolItem>().Length > 0);
            Assert.True(oldMenu == null);
            Assert.Equal("img_daily_nov", RuntimeGameConfig.ImageItemKey);
        }
    }
}
