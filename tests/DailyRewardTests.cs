/*
 * Tests the daily bonus. A new player takes it from the menu, which logs the event, schedules a
 * reminder for ten o'clock the next day, and adds the boosters the menu listed. A second visit on
 * the same day shows no menu. In debug mode a settings button opens the menu again, and an ad
 * doubles its reward.
 */
using System;
using System.Linq;
using Briralix;
using Briralix.Ixvatec;
using Example;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DailyRewardTests : TestGame
    {
        [Fact]
        public void NewPlayerTakesTheMenusDailyBonusAndTheViewerShowsItsBoosters()
        {
            StartServer();
            var game = Boot();
            // Splits each line of the boosters text at spaces: the first part names a booster
            // item, and the second is the count that item's _countText must show in the viewer.
            var shown = GameStart.FindByPath("UIDailyRewardMenu/_boostersText").GetComponent<Text>().text.Split('\n').Select(l => l.Split(' ')).ToArray();
            Assert.True(game.Click("UIDailyRewardMenu/_rewardButton"));

            Assert.Null(GameStart.FindByPath("UIDailyRewardMenu"));
            Assert.Contains(StubLog.Lines, l => l.StartsWith("[Firebase] event daily_bonus_get {"));
            // The reminder time is tomorrow at 10:00, written with the "u" format.
            Assert.Contains("[Notifications] scheduled 0 on DailyReward at " + DateTime.Today.AddDays(1).AddHours(10).ToString("u") +
                ": Daily bonus / Your free boosters are waiting", StubLog.Lines);
            OpenPicture(game, "img_cat");
            Assert.NotEmpty(shown);
            Assert.All(shown, b => Assert.Equal(b[1], GameStart.FindByPath(b[0] + "/_countText").GetComponent<Text>().text));
        }

        [Fact]
        public void TheSameDayGivesNothingAndTheDevelopmentButtonsBonusIsDoubledByAnAd()
        {
            DebugModeManager.SetDebug(true);
            StartServer();
            var game = Boot();
            Assert.True(game.Click("UIDailyRewardMenu/_rewardButton"));
            OpenPicture(game, "img_cat");
            game.Click("UIViewerMenu/_backButton");
            RunUntil(() => SceneManager.GetActiveScene().name == "Menu" && GameStart.FindByPath("UIMainTabBar/_settingsButton") != null);
            Engine.Run(1f);
            Assert.Null(GameStart.FindByPath("UIDailyRewardMenu"));
            game.Click("UIMainTabBar/_settingsButton");

            // These remote values are set before the development button opens the menu, so the
            // reward it offers comes from them. The booster counts are read first so the gains can
            // be compared.
            var config = Resolve<GameConfig>();
            config.SetRemoteConfigValue(GameEnums.RemoteConfigs.reward_boosters, "1-3,2-1");
            config.SetRemoteConfigValue(GameEnums.RemoteConfigs.reward_booster_min, "2");
            config.SetRemoteConfigValue(GameEnums.RemoteConfigs.reward_booster_count_max, "1");
            var wand = BoosterCount(GameEnums.SymbolItems.MagicWand);
            var allIn = BoosterCount(GameEnums.SymbolItems.AllIn);
            game.Click("_devDailyRewardButton");
            game.Click("UIDailyRewardMenu/_doubleRewardButton");
            RunUntil(() => GameStart.FindByPath("UIDailyRewardMenu") == null);

            // factor=2 in the logged events matches the doubling by the ad.
            Assert.Equal(wand + 6, BoosterCount(GameEnums.SymbolItems.MagicWand));
            Assert.Equal(allIn + 2, BoosterCount(GameEnums.SymbolItems.AllIn));
            Assert.Contains("[Firebase] event daily_bonus_tapped_double {has_reward=True, factor=2}", StubLog.Lines);
            Assert.Contains(StubLog.Lines, l => l.StartsWith("[Firebase] event daily_bonus_get_double {") && l.EndsWith("factor=2}"));
        }
    }
}
