/*
 * Drives one picture to completion and checks both outcomes of the rate-us dialog. A top rating
 * opens the store page and logs a redirect event carrying the star count. A low rating only logs
 * an action and closes the dialog. Both tests share a helper that boots against a fresh server,
 * sets the remote config value, colours the picture and waits for the dialog. Either choice sets
 * the persisted rate_us_opened flag and removes the dialog.
 */
using Briralix;
using Briralix.Ixvatec;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rate-us dialog the win screen opens once enough pictures are completed (here after the first).
    public class RateUsTests : TestGame
    {
        private GameStart CompleteCatUntilRateUs()
        {
            StartServer();
            var game = Boot();
            // Set before the picture is opened and coloured, so the win screen reads this value
            // when it decides on the dialog.
            Resolve<GameConfig>().SetRemoteConfigValue(GameEnums.RemoteConfigs.show_rate_us, "1-5");
            OpenPicture(game, "img_cat");
            ColourPicture(game);
            // RunUntil gives up silently after its limit, so the shown-event assertion below is
            // what fails if the dialog never opens.
            RunUntil(() => GameStart.FindByPath("UIRateUsDialog") != null);
            Assert.Contains("[Firebase] event rate_us_shown_d0", StubLog.Lines);
            return game;
        }

        [Fact]
        public void FiveStarsOpenTheStorePage()
        {
            var game = CompleteCatUntilRateUs();
            // Click's result is asserted, so a star the click cannot press fails here instead of
            // in a later log check.
            Assert.True(game.Click("UIRateUsDialog/Star5"));
            Assert.Contains("[Application] OpenURL https://play.google.com/store/apps/details?id=com.briralix.colorbynumber", StubLog.Lines);
            Assert.Contains("[Firebase] event rate_us_redirect {stars=5}", StubLog.Lines);
            Assert.True(UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.rate_us_opened));
            Assert.Null(GameStart.FindByPath("UIRateUsDialog"));
        }

        [Fact]
        public void LowRatingJustCloses()
        {
            var game = CompleteCatUntilRateUs();
            Assert.True(game.Click("UIRateUsDialog/Star2"));
            Assert.Contains("[Firebase] event rate_us_action {action=low_rating}", StubLog.Lines);
            // Rules out any URL opening, not only the store page.
            Assert.DoesNotContain(StubLog.Lines, l => l.StartsWith("[Application] OpenURL"));
            Assert.True(UserPrefsManager.GetBoolean(GameEnums.UserPrefsKeys.rate_us_opened));
            Assert.Null(GameStart.FindByPath("UIRateUsDialog"));
        }
    }
}
