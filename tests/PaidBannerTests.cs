/*
 * Tests the paid banner and purchases against FakeStore, where purchases are answered as declined
 * and a product counts as owned only after MarkOwned names it. BootWithServer clears the log,
 * boots and waits until the library shows img_owl. OpenBanner opens the banner for the premium
 * picture placement. The tests cover a declined purchase, the trial offer cycling through a queue,
 * a paid item replaced by remote config, the premium lock on pictures and on the top banner, and
 * restoring purchases.
 */
using System.Linq;
using Briralix.Ixvatec;
using Example;
using Stubs;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PaidBannerTests : TestGame
    {
        private GameStart BootWithServer()
        {
            StubLog.Clear();
            StartServer();
            var game = Boot();
            // Waits for img_owl's button, then one more second, before handing the game back.
            RunUntil(() => GameStart.FindByPath("img_owl/_button") != null);
            Engine.Run(1f);
            return game;
        }

        private static string Text(string path) => GameStart.FindByPath(path).GetComponent<Text>().text;

        private static void OpenBanner()
        {
            // The callback does nothing; the test only reads the banner it shows.
            UIPaidBannerManager.Instance.OpenBanner(_ => { }, GameEnums.BannerPlacements.premium_image);
            Engine.Run(0.5f);
        }

        [Fact]
        public void BuyingThroughThePaidBannerIsAnsweredUnpaidWithTheErrorBanner()
        {
            var game = BootWithServer();
            RunUntil(() => GameStart.FindByPath("banner_premium/_button") != null);
            Assert.True(game.Click("banner_premium/_button"));
            Engine.Run(0.5f);
            Assert.Equal("Premium week", Text("UISelectedPaidBanner/Week/NameText"));
            Assert.Equal("$2.99 / week", Text("UISelectedPaidBanner/Week/PriceText"));

            // Selects the weekly item before buying, so the declined purchase is for
            // premium_subscription_week.
            Assert.True(game.Click("UISelectedPaidBanner/Week/Button"));
            Assert.True(game.Click("UISelectedPaidBanner/_buyButton/Button"));
            Engine.Run(2f);

            Assert.Contains("[Billing] purchase failed: premium_subscription_week PaymentDeclined (unpaid)", StubLog.Lines);
            Assert.True(GameStart.FindByPath("UISubscriptionResultBanner/_errorPanel").activeInHierarchy);
            Assert.False(IAPManager.Instance.HasSubscription());
            Assert.Empty(RuntimeGameConfig.Instance.Subscriptions);
        }

        // With the queue on, each close of the banner offers the 3-day trial's next queued item that the server sells.
        [Fact]
        public void ClosingTheBannerWithTheQueueOnCyclesTheTrialOffer()
        {
            var game = BootWithServer();
            Resolve<GameConfig>().SetRemoteConfigValue(GameEnums.RemoteConfigs.use_queue_paid_items, "1");
            // Opens and closes the banner ten times, noting the trial item's title each time.
            var titles = Enumerable.Range(0, 10).Select(_ =>
            {
                OpenBanner();
                var title = Text("UISelectedPaidBanner/Trial3d/NameText");
                Assert.True(game.Click("UISelectedPaidBanner/_closeButton"));
                return title;
            }).ToList();

            // Among the first five openings, one shows Premium week and four show 3 days free.
            // Openings six to ten repeat the first five in the same order, so the offers repeat
            // every five.
            Assert.Single(titles.Take(5), t => t == "Premium week");
            Assert.Equal(4, titles.Take(5).Count(t => t == "3 days free"));
            Assert.Equal(titles.Take(5), titles.Skip(5));
        }

        // The remote config may name another paid item; one the server or the store does not offer falls back.
        [Theory]
        [InlineData("premium_subscription_week", "Premium week")]
        [InlineData("premium_subscription_month_2", "3 days free")]
        [InlineData("", "3 days free")]
        public void RemoteConfigReplacesAPaidItemOnlyWithOneOnSale(string replacement, string title)
        {
            BootWithServer();
            Resolve<GameConfig>().SetRemoteConfigValue(GameEnums.RemoteConfigs.premium_subscription_3d, replacement);
            // The replacement takes effect only after UpdateModifiedPaidItems. An empty value, or
            // an item that is not on sale, leaves the trial title.
            RuntimeGameConfig.UpdateModifiedPaidItems();

            Assert.Equal(title, RuntimeGameConfig.Instance.GetModifiedPaidItem(GameEnums.PaymentKeys.premium_subscription_3d).Title);
        }

        // Only a product the test marked owned unlocks premium pictures and hides the premium top banner.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PremiumPicturesAndThePremiumTopBannerFollowTheSubscription(bool owned)
        {
            // The product is marked before boot, so the subscription is already known when the
            // library first loads.
            if (owned) FakeStore.MarkOwned("premium_subscription_month_1");
            var game = BootWithServer();
            // When the product is owned no banner is expected, so the wait ends at once.
            RunUntil(() => owned || GameStart.FindByPath("banner_premium/_button") != null);
            Assert.Equal(owned, IAPManager.Instance.HasSubscription());
            Assert.Equal(!owned, IAPManager.Instance.NonSubscriptions());
            Assert.Equal(!owned, GameStart.FindByPath("banner_premium/_button") != null);

            Assert.True(game.Click("img_owl/_button"));
            RunUntil(() => SceneManager.GetActiveScene().name == "Main");
            // A premium picture opens the viewer only with the subscription; otherwise the scene
            // stays Menu.
            Assert.Equal(owned ? "Main" : "Menu", SceneManager.GetActiveScene().name);
        }

        // Restore finds only what the store owns; a restored subscription is saved and shown as a success.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RestoreFindsOnlyOwnedSubscriptions(bool owned)
        {
            BootWithServer();
            // Here the product is marked after boot, so only the restore call can find it.
            if (owned) FakeStore.MarkOwned("premium_subscription_week");
            IAPManager.RestorePurchases();
            Engine.Run(2f);

            Assert.Equal(owned, RuntimeGameConfig.Instance.Subscriptions.ContainsKey(GameEnums.PaymentKeys.premium_subscription_week));
            var success = GameStart.FindByPath("UISubscriptionResultBanner/_succcessfulPanel");
            Assert.Equal(owned, success != null && success.activeInHierarchy);
        }
    }
}
