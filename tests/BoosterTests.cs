/*
 * Tests the magic wand and all-in boosters on the cat picture. Each test reads booster counts
 * through BoosterCount and watches the refill window, UIBusterAddMenu, where a rewarded ad adds
 * boosters. The tests cover remote booster_counts values, a subscription that lets an empty wand
 * be used without an ad, and counts saved to MagicItems.save that a later start reads back.
 */
using System.IO;
using System.Linq;
using Briralix.Ixvatec;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class BoosterTests : TestGame
    {
        // Boots, lets the remote configs take the given values, opens the cat picture.
        private GameStart OpenCat(params (GameEnums.RemoteConfigs key, string value)[] remoteConfigs)
        {
            StartServer();
            var game = Boot();
            foreach (var config in remoteConfigs)
            {
                Resolve<GameConfig>().SetRemoteConfigValue(config.key, config.value);
            }

            OpenPicture(game, "img_cat");
            return game;
        }

        /// <summary>
        /// The regions that belong to one symbol, picked by the symbol's key.
        /// </summary>
        private static Briralix.Ixvatec.LayerImageItem[] Regions(string symbol)
        {
            return Regions().Where(i => i.Symbol.Key == symbol).ToArray();
        }

        // The sample settings: all-in becomes usable once most of the picture is coloured.
        [Fact]
        public void EmptyBoostersAreRefilledByAnAdAndTheWandFillsASymbolAndAllInThePicture()
        {
            var game = OpenCat();
            // A new player starts with no wands.
            Assert.Equal(0u, BoosterCount(GameEnums.SymbolItems.MagicWand));
            game.Click("MagicWand");
            Assert.True(game.Click("UIBusterAddMenu/RewardButton"));
            Assert.Contains("[AndroidModel] show video ad", Stubs.StubLog.Lines);
            // With the sample settings one ad gives three wands.
            Assert.Equal(3u, BoosterCount(GameEnums.SymbolItems.MagicWand));
            game.Click("UIBusterAddMenu/CloseButton");

            // One tap with the wand fills every region of symbol 2 and none of symbol 1, and uses
            // one wand: 3 becomes 2.
            TapRegion(game, Regions("2")[0], 1f);
            Assert.All(Regions("2"), r => Assert.True(r.IsComplete, r.name));
            Assert.DoesNotContain(Regions("1"), r => r.IsComplete);
            Assert.Equal(2u, BoosterCount(GameEnums.SymbolItems.MagicWand));

            game.Click("AllIn");
            // While most of the picture is uncoloured, all-in opens no refill window.
            Assert.Null(GameStart.FindByPath("UIBusterAddMenu/RewardButton"));
            game.Click("Symbol 1");
            // Colouring symbol 1 by hand brings the picture close enough to done for all-in.
            foreach (var region in Regions("1"))
            {
                TapRegion(game, region);
            }

            game.Click("AllIn");
            game.Click("UIBusterAddMenu/RewardButton");
            Assert.Equal(1u, BoosterCount(GameEnums.SymbolItems.AllIn));
            Assert.True(game.Click("UIAllInDialog/ConfirmButton"));
            Engine.Run(2f);
            Assert.All(Regions("3"), r => Assert.True(r.IsComplete, r.name));
            // The all-in count after use is only recorded, so the restart can be checked against
            // it.
            var allIn = BoosterCount(GameEnums.SymbolItems.AllIn);
            Assert.True(File.Exists(SavePath("MagicItems.save")));

            // the counts are saved: a new start reads them back
            Restart(game);
            Boot();
            Assert.Equal(2u, BoosterCount(GameEnums.SymbolItems.MagicWand));
            Assert.Equal(allIn, BoosterCount(GameEnums.SymbolItems.AllIn));
        }

        // Closing the empty wand's refill window without a video leaves it closed, the wand empty and not selected.
        [Fact]
        public void RefillWindowClosedWithoutARewardStaysClosed()
        {
            var game = OpenCat();
            game.Click("MagicWand");
            Assert.True(game.Click("UIBusterAddMenu/CloseButton"));
            Engine.Run(1f);

            // The refill window is gone once it has closed.
            Assert.Null(GameStart.FindByPath("UIBusterAddMenu/CloseButton"));
            Assert.Equal(0u, BoosterCount(GameEnums.SymbolItems.MagicWand));
            // The wand is not selected, so tapping a symbol-2 region colours nothing.
            TapRegion(game, Regions("2")[0], 1f);
            Assert.DoesNotContain(Regions("2"), r => r.IsComplete);
        }

        // booster_counts ("item-count" pairs, the first pair of an item counts) sets how many one rewarded ad gives.
        [Theory]
        [InlineData("1-3,2-1", 3u)]
        [InlineData("2-4,1-5,1-9", 5u)]
        [InlineData("2-4", 1u)]
        public void OneRewardedAdGivesTheConfiguredCount(string boosterCounts, uint expected)
        {
            // Traced: "1-3,2-1" gives 3; in "2-4,1-5,1-9" the first pair for item 1 is 1-5, so 5
            // and the later 1-9 is ignored; "2-4" has no pair for item 1, so 1. The cases thus
            // show that the wand is item 1.
            var game = OpenCat((GameEnums.RemoteConfigs.booster_counts, boosterCounts));
            game.Click("MagicWand");
            game.Click("UIBusterAddMenu/RewardButton");
            Assert.Equal(expected, BoosterCount(GameEnums.SymbolItems.MagicWand));
        }

        [Fact]
        public void WithASubscriptionAnEmptyWandIsUsedWithoutAnAdAndKeepsItsCount()
        {
            FakeStore.MarkOwned("premium_subscription_week");
            var game = OpenCat();
            game.Click("MagicWand");
            // With a subscription no refill window opens for the empty wand.
            Assert.Null(GameStart.FindByPath("UIBusterAddMenu/RewardButton"));

            TapRegion(game, Regions("3")[0], 1f);
            Assert.All(Regions("3"), r => Assert.True(r.IsComplete, r.name));
            // The wand fills symbol 3 but its count stays at 0, so nothing is spent.
            Assert.Equal(0u, BoosterCount(GameEnums.SymbolItems.MagicWand));
        }
    }
}
