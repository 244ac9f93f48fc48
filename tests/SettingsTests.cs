/*
 * Tests the settings page reached through the main tab bar. It covers the sound switch silencing
 * later button audio, settings saved on leaving and read back after a restart, and the signals
 * three togglers publish. It also covers what the link and share buttons record, and the hidden
 * developer switch on the version button. Each test starts its own server and boots a fresh game,
 * then checks the stub log, RuntimeGameConfig's settings and toggler components found by path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briralix;
using Briralix.Ixvatec;
using Example;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Tests
{
    public class SettingsTests : TestGame
    {
        [Fact]
        public void SoundsSwitchedOffOnTheSettingsPageSilenceTheButtons()
        {
            StartServer();
            var game = Boot();
            game.Click("UIMainTabBar/_settingsButton");

            game.Click("_soundsToggler/_button");
            // Clearing after the toggle limits the audio check to the policy click, whatever the
            // toggle click itself logged.
            StubLog.Clear();
            game.Click("_policyButton");

            Assert.False(RuntimeGameConfig.Instance.Settings.Sounds);
            Assert.False(GameStart.FindByPath("_soundsToggler").GetComponent<UISettingsToggler>().IsEnable);
            Assert.DoesNotContain(StubLog.Lines, l => l.StartsWith("[Audio]"));
            Assert.Contains("[Application] OpenURL https://example.org/privacy", StubLog.Lines);
        }

        // The tab bar opens the settings page; leaving it for the library saves; the next start reads the settings back.
        [Fact]
        public void SettingsSavedOnLeavingThePageAreReadBackAtTheNextStart()
        {
            StartServer();
            var game = Boot();
            // Checked absent before the page opens, so its absence after the library tab shows
            // that leaving destroys the page.
            Assert.Null(GameStart.FindByPath("_oneHandToggler"));
            game.Click("UIMainTabBar/_settingsButton");
            Assert.Contains(StubLog.Lines, l => l.Contains("event settings_shown"));
            game.Click("_oneHandToggler/_button");
            game.Click("_musicsToggler/_button");
            game.Click("UIMainTabBar/_libraryButton");
            Assert.Null(GameStart.FindByPath("_oneHandToggler"));
            // The save file appears some time after leaving the page, so the restart waits for it;
            // restarting sooner could find no saved settings.
            RunUntil(() => File.Exists(SavePath("Settings.save")));

            // Restart resets the engine and statics but keeps DataPath, so the next Boot reads the
            // same save folder.
            Restart(game);
            // The page is opened again only so the togglers exist and their displayed state can be
            // checked against the read-back settings.
            Boot().Click("UIMainTabBar/_settingsButton");

            var settings = RuntimeGameConfig.Instance.Settings;
            Assert.True(settings.OneHandControl);
            Assert.False(settings.Musics);
            Assert.True(GameStart.FindByPath("_oneHandToggler").GetComponent<UISettingsToggler>().IsEnable);
            Assert.False(GameStart.FindByPath("_musicsToggler").GetComponent<UISettingsToggler>().IsEnable);
        }

        [Theory]
        [InlineData("_hideCompletedToggler", typeof(HideCompletedToggleSignal))]
        [InlineData("_greenModeToggler", typeof(GreenModeToggleSignal))]
        [InlineData("_syncEnableToggler", typeof(SyncEnableToggleSignal))]
        public void ToggleFiresItsSignalWithTheNewValue(string toggler, Type signalType)
        {
            StartServer();
            var game = Boot();
            game.Click("UIMainTabBar/_settingsButton");
            // The bus comes from the scene's container, resolved after the settings page is open.
            var bus = UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<SignalBus>();
            var fired = new List<object>();
            // All three signal types are subscribed, so a toggler that fired another toggler's
            // signal shows up in the type check.
            bus.Subscribe<HideCompletedToggleSignal>(s => fired.Add(s));
            bus.Subscribe<GreenModeToggleSignal>(s => fired.Add(s));
            bus.Subscribe<SyncEnableToggleSignal>(s => fired.Add(s));

            game.Click(toggler + "/_button");
            game.Click(toggler + "/_button");

            // Two clicks must give exactly two signals of the toggler's own type, e.g.
            // _greenModeToggler yields GreenModeToggleSignal twice.
            Assert.Equal(new[] { signalType, signalType }, fired.Select(s => s.GetType()));
            // Value is read by reflection because the three signal types differ. The first click
            // must send true and the second false, so each toggle starts off in a new data folder.
            Assert.Equal(new object[] { true, false }, fired.Select(s => signalType.GetField("Value").GetValue(s)));
        }

        [Theory]
        [InlineData("_contactUsButton", "[Application] OpenURL https://example.zendesk.com/hc/requests/new")]
        [InlineData("_helpCenterButton", "[Application] OpenURL https://example.zendesk.com/hc")]
        [InlineData("_ourAppsButton", "[Application] OpenURL https://play.google.com/store/apps/dev?id=0000000000")]
        [InlineData("_shareButton", "[Share] share text/html subject \"My picture\" body \"Look what I coloured!\" via chooser \"Select sharing app\": shared")]
        public void ButtonDoesWhatItSays(string button, string record)
        {
            StartServer();
            var game = Boot();
            game.Click("UIMainTabBar/_settingsButton");
            // Cleared so the record found can only come from this button's click.
            StubLog.Clear();

            game.Click(button);

            Assert.Contains(record, StubLog.Lines);
        }

        // The hidden developer switch: ten taps within three seconds of the first; a pause starts the count again.
        [Theory]
        [InlineData(0f, true)]
        [InlineData(4f, false)]
        public void TenTapsOnTheVersionSwitchTheDeveloperMode(float pauseAfterFiveTaps, bool switched)
        {
            StartServer();
            var game = Boot();
            game.Click("UIMainTabBar/_settingsButton");
            for (var i = 0; i < 10; i++)
            {
                // The pause falls before the sixth tap. With 0 seconds all ten taps land together;
                // with 4 seconds the count restarts, leaving only five taps after it.
                if (i == 5) Engine.Run(pauseAfterFiveTaps);
                game.Click("_developmentModeButton");
            }

            Assert.Equal(switched, DebugModeManager.isManualDebugBuild);
            // A switch sends the game back to the Initialization scene; otherwise it stays on
            // Menu.
            Assert.Equal(switched ? "Initialization" : "Menu", SceneManager.GetActiveScene().name);
        }
    }
}
