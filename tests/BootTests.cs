/*
 * Boots the sample game and checks start-up: the runtime config is initialised and registered, the
 * splash screen exists, quitting leaves UserData.save on disk, and a player who has not accepted
 * the terms stays on the Initialization scene with the consent window's accept button shown.
 */
using System.IO;
using Briralix.Ixvatec;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class BootTests : TestGame
    {
        [Fact]
        public void BootInitialisesRuntimeGameConfigAndSavesUserData()
        {
            var game = Boot();

            Assert.True(RuntimeGameConfig.IsInitialized);
            // Assert.Same compares references, so the container must hand out that very singleton
            // and not a second instance.
            Assert.Same(RuntimeGameConfig.Instance, Resolve<RuntimeGameConfig>());
            Assert.NotNull(UISplashScreen.Instance);
            game.Quit();
            Assert.True(File.Exists(SavePath("UserData.save")));
        }

        [Fact]
        public void NewPlayerStaysOnTheFirstSceneUntilTheTermsAreAccepted()
        {
            GameStart_Boot();
            Engine.Run(3f);
            Assert.Equal("Initialization", SceneManager.GetActiveScene().name);
            Assert.NotNull(Example.GameStart.FindByPath("UIGdprWindow/_acceptButton"));
        }

        private void GameStart_Boot()
        {
            Example.GameStart.Boot(config => config.DefaultServer = Server);
        }
    }
}
