/*
 * Tests the menu banners: top banners and their actions, the list of the server's other games, and
 * the bottom subscription banner. It also checks the rules CheckTopBannerAvailable applies to a
 * banner's type, dates and linked picture. BootWithTodaysDaily copies the sample data and rewrites
 * one picture's daily date in images.json to today before starting the server on that copy. That
 * lets the daily banner resolve to img_daily_11.
 */
using System;
using System.IO;
using Briralix.Ixvatec;
using Briralix.Ixvatec.Management.GameConfig;
using Example;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Banner = TopBannersModel.TopBannerModel;

namespace Tests
{
    public class TopBannerTests : TestGame
    {
        // Boots against the sample data with img_daily_11 as today's daily picture.
        private GameStart BootWithTodaysDaily()
        {
            var data = CopyServerData(Server);
            var path = Path.Combine(data, "db", "images.json");
            // The replacement needs an exact text match, spacing included; if the sample text
            // differs, nothing changes and no picture is today's daily. The local date is written
            // in yyyy-MM-dd form.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"daily_date\": \"2026-12-11\"", "\"daily_date\": \"" + DateTime.Today.ToString("yyyy-MM-dd") + "\""));
            StartServer(data);
            return Boot();
        }

        private static void Press(GameStart game, string banner)
        {
            // Banners rotate, so the named banner is waited for before it is pressed.
            RunUntil(() => GameStart.FindByPath(banner + "/_button") != null);
            Assert.True(game.Click(banner + "/_button"));
        }

        [Fact]
        public void TopBannersRotateTheAvailableOnesAndEachDoesItsAction()
        {
            var game = BootWithTodaysDaily();
            Press(game, "banner_premium");
            // Pressing the premium banner shows the paid banner panel, and its close button hides
            // it again.
            Assert.True(UIPaidBannerManager.Instance.gameObject.activeInHierarchy);
            game.Click("UISelectedPaidBanner/_closeButton");
            Assert.False(UIPaidBannerManager.Instance.gameObject.activeInHierarchy);

            // the premium picture of the owl banner needs a subscription first
            Press(game, "banner_owl");
            Assert.True(UIPaidBannerManager.Instance.gameObject.activeInHierarchy);
            game.Click("UISelectedPaidBanner/_closeButton");

            Press(game, "banner_daily");
            // The daily banner leads to the Main scene with the daily picture as the current image
            // key.
            RunUntil(() => SceneManager.GetActiveScene().name == "Main");
            Assert.Equal("img_daily_11", RuntimeGameConfig.ImageItemKey);
        }

        [Fact]
        public void OurGamesListsTheServersGamesAndOpensTheStorePage()
        {
            StartServer();
            var game = Boot();
            Assert.NotNull(GameStart.FindByPath("UIOurGamesList/_content/mandala"));
            Assert.NotNull(GameStart.FindByPath("UIOurGamesList/_content/puzzle"));
            // Cleared after the list is checked, so the store record comes from the puzzle click
            // alone.
            StubLog.Clear();
            game.Click("puzzle/_button");
            Assert.Contains("[Application] OpenURL https://play.google.com/store/apps/details?id=com.example.puzzle", StubLog.Lines);
        }

        [Fact]
        public void BottomBannerBuysTheChosenSubscription()
        {
            StartServer();
            var game = Boot();
            // The title of the month option comes from the server's data.
            Assert.Equal("Premium month", GameStart.FindByPath("UIBottomBanner/Month/Title").GetComponent<UnityEngine.UI.Text>().text);
            StubLog.Clear();
            game.Click("UIBottomBanner/Month");
            game.Click("UIBottomBanner/_buyButton");
            // Matched by prefix, since the billing line may continue after the product id.
            Assert.Contains(StubLog.Lines, l => l.StartsWith("[Billing] purchase requested: premium_subscription_month_1"));
        }

        [Fact]
        public void TopBannerIsAvailableByItsTypeDatesAndPicture()
        {
            BootWithTodaysDaily();
            var config = Resolve<RuntimeGameConfig>();
            // The helper builds a banner with only a type and a link, leaving both dates unset.
            Func<GameEnums.TopBannerType, string, bool> available = (type, link) => config.CheckTopBannerAvailable(new Banner { Type = type, LinkTo = link });

            Assert.True(available(GameEnums.TopBannerType.OPEN_LINK, "https://example.com"));
            Assert.False(config.CheckTopBannerAvailable(new Banner { Type = GameEnums.TopBannerType.OPEN_BANNER, StartDate = DateTime.UtcNow.AddDays(1) }));
            Assert.False(config.CheckTopBannerAvailable(new Banner { Type = GameEnums.TopBannerType.OPEN_IMAGE, LinkTo = "img_cat", EndDate = DateTime.UtcNow.AddDays(-1) }));
            // A picture key unknown to the config makes an OPEN_IMAGE banner unavailable.
            Assert.False(available(GameEnums.TopBannerType.OPEN_IMAGE, "img_none"));
            Assert.True(available(GameEnums.TopBannerType.UNLOCK_IMAGE, "img_bonus"));
            // The same UNLOCK_IMAGE type gives opposite answers for img_bonus and img_cat, so
            // availability depends on the picture too.
            Assert.False(available(GameEnums.TopBannerType.UNLOCK_IMAGE, "img_cat"));
            Assert.False(available((GameEnums.TopBannerType)9, "img_cat"));

            var daily = new Banner { Type = GameEnums.TopBannerType.DAILY };
            Assert.True(config.CheckTopBannerAvailable(daily));
            Assert.Equal("img_daily_11", daily.LinkTo);

            // a picture in progress is no longer offered to open, a completed daily one no longer either
            Assert.True(available(GameEnums.TopBannerType.OPEN_IMAGE, "img_cat"));
            // A progress entry that is not completed is enough to withdraw the OPEN_IMAGE banner.
            config.ProgressImagesGlobal.Images["img_cat"] = new ProgressImagesGlobalModel.SavedImageModel();
            Assert.False(available(GameEnums.TopBannerType.OPEN_IMAGE, "img_cat"));
            // Marking the daily picture completed makes the same daily banner unavailable.
            config.ProgressImagesGlobal.Images["img_daily_11"] = new ProgressImagesGlobalModel.SavedImageModel { Completed = true };
            Assert.False(config.CheckTopBannerAvailable(daily));
        }
    }
}
