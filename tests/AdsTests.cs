using System;
using System.Linq;
using System.Reflection;
using Briralix;
using Briralix.Ixvatec;
using Example;
using MopubWrapperPackage;
using Stubs;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class AdsTests : TestGame
    {
        private GameStart BootWithServer()
        {
            StartServer();
            var game = Boot();
            RunUntil(() => GameStart.FindByPath("img_cat/_button") != null);
            StubLog.Clear();
            return game;
        }

        private static bool Logged(string line) => StubLog.Lines.Contains(line);

        // Opening a picture (start placement), the viewer's banner, a booster's rewarded video and leaving the picture
        // (leave placement) go through AdsManager; with a subscription none of them shows.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ColouringShowsAdsOnlyWithoutASubscription(bool owned)
        {
            if (owned) FakeStore.MarkOwned("premium_subscription_week");
            var game = BootWithServer();
            game.Click("img_cat/_button");
            Assert.Equal(!owned, Logged("[AndroidModel] ad show failed"));
            RunUntil(() => SceneManager.GetActiveScene().name == "Main" && GameStart.FindByPath("Symbol 1") != null);
            Engine.Run(1f);
            Assert.Equal(!owned, Logged("[Ads] banner shown banner-phone"));

            game.Click("UISymbolsPanel/MagicWand");
            Engine.Run(0.5f);
            Assert.Equal(!owned, game.Click("UIBusterAddMenu/RewardButton"));
            Assert.Equal(!owned, Logged("[AndroidModel] show video ad"));

            StubLog.Clear();
            game.Click("UIViewerMenu/_backButton");
            Engine.Run(1f);
            Assert.Equal(!owned, Logged("[AndroidModel] show video ad"));
            RunUntil(() => SceneManager.GetActiveScene().name == "Menu");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        // Rewarded videos count per day and per kind: the first of a day starts the count at 1; each is reported shown once.
        [Fact]
        public void RewardedVideosAreCountedPerDay()
        {
            BootWithServer();
            var limit = RuntimeGameConfig.Instance.RewardedLimit;
            limit.Timestamp = DateTime.Today.AddDays(-1);
            AdsManager.Instance.PlayBoosterRewardAd(() => { });
            AdsManager.Instance.PlayBoosterRewardAd(() => { });
            AdsManager.Instance.PlayRewardAd(() => { });

            Assert.Equal(DateTime.Today, limit.Timestamp);
            Assert.Equal(2, limit.GetValue(GameEnums.RemoteConfigs.booster_unlock_reward_limit_per_day));
            Assert.Equal(1, limit.GetValue(GameEnums.RemoteConfigs.image_unlock_reward_limit_per_day));
            Assert.Equal(3, StubLog.Lines.Count(l => l == "[AndroidModel] show video ad"));
        }

        // An interstitial waits for the session's start delay and then for the interval since the last one closed.
        [Theory]
        [InlineData(180, 0, false)]
        [InlineData(0, 30, true)]
        public void InterstitialWaitsForTheStartDelayAndTheInterval(int startDelay, int interval, bool canShow)
        {
            BootWithServer();
            var mopub = MopubWrapper.Instance;
            mopub.StartInterstitialDelay = startDelay;
            mopub.InterstitialInterval = interval;
            Assert.Equal(canShow, mopub.CanShowInterstitial());

            mopub.ShowInterstitial();
            Engine.Run(1f);
            Assert.Equal(canShow, Logged("[Ads] interstitial shown inter-phone"));
            Assert.False(mopub.CanShowInterstitial());
        }

        // The ad wrapper logs the messages of its log level and above: at debug all of them, at info no debug message.
        [Fact]
        public void AdWrapperLogsFromItsLogLevelUp()
        {
            var console = Console.Out;
            var output = new System.IO.StringWriter();
            Console.SetOut(output);
            try
            {
                Logger.CurrentLogLevel = MoPubBase.LogLevel.MPLogLevelDebug;
                Logger.Log("debug message");
                Logger.LogError("error message");
                Logger.CurrentLogLevel = MoPubBase.LogLevel.MPLogLevelInfo;
                Logger.Log("hidden message");
                Logger.LogWarning("warning message");
            }
            finally
            {
                Console.SetOut(console);
            }

            var lines = output.ToString();
            Assert.Contains("debug message", lines);
            Assert.Contains("error message", lines);
            Assert.Contains("warning message", lines);
            Assert.DoesNotContain("hidden message", lines);
        }
    }
}
