/*
 * Checks the music menu in the viewer, once with music on and once with it switched off in
 * settings. Tapping the locked premium track plays nothing. The free track is selected either way
 * but heard only with music on. Unlock all leads to a declined purchase that leaves the premium
 * track locked.
 */
using UnityEngine;
using Briralix.Ixvatec;
using Example;
using Stubs;
using Xunit;

namespace Tests
{
    public class MusicMenuTests : TestGame
    {
        // The free track plays as the music setting allows; the locked premium one does not, and unlocking all
        // opens the paid banner, answered unpaid.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MusicMenuPlaysTheFreeTrackAndOffersThePremiumOne(bool music)
        {
            StartServer();
            var game = Boot();
            if (!music)
            {
                game.Click("UIMainTabBar/_settingsButton");
                game.Click("_musicsToggler/_button");
                game.Click("UIMainTabBar/_libraryButton");
            }

            OpenPicture(game, "img_cat");
            Assert.True(game.Click("UIViewerMenu/_musicButton"));
            // The log is cleared once the menu is open, so only the taps below are checked.
            StubLog.Clear();

            Assert.True(game.Click("night"));
            Assert.True(game.Click("calm"));
            RunUntil(() => StubLog.Lines.Contains("[Firebase] event music_play {music_id=calm}"));

            Assert.Equal(music, StubLog.Lines.Contains("[Audio] play calm.wav"));
            Assert.Equal("calm", RuntimeGameConfig.MusicItemKey);
            Assert.DoesNotContain(StubLog.Lines, l => l.Contains("night.wav"));

            Assert.True(game.Click("UnlockAllButton"));
            Assert.Contains("[Firebase] event music_unlock_all_tapped", StubLog.Lines);
            Assert.True(game.Click("UISelectedPaidBanner/_buyButton/Button"));
            Engine.Run(2f);
            Assert.Contains(StubLog.Lines, l => l.EndsWith("PaymentDeclined (unpaid)"));
            Assert.True(GameStart.FindByPath("night/Lock").activeSelf);
        }
    }
}
