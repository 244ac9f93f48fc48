/*
 * Checks localisation. The system language comes from the UNITY_SYSTEM_LANGUAGE variable. Texts
 * fall back from that language to the default and then to their key. Bundle texts follow their
 * letter-case setting, and a right-to-left locale mirrors the settings title. Dispose clears the
 * variable so later tests start without it.
 */
using System;
using System.Collections.Generic;
using Briralix.Localization;
using Example;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LocalizationTests : TestGame
    {
        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            base.Dispose();
        }

        private static Text TextAt(string path) => GameStart.FindByPath(path).GetComponent<Text>();

        [Fact]
        public void RussianSystemShowsTheSettingsPageInRussianWithEnglishForMissingTexts()
        {
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "Russian");
            StartServer();
            Boot().Click("UIMainTabBar/_settingsButton");

            Assert.Equal("НАСТРОЙКИ", TextAt("UISettingsMenu/Title").text);
            Assert.Equal("Звуки", TextAt("_soundsToggler/Label").text);
            // Green mode has no Russian text, so the English one is shown.
            Assert.Equal("Green mode", TextAt("_greenModeToggler/Label").text);
            Assert.Equal("Наши игры в Google Play", TextAt("_ourAppsButton/Label").text);
            Assert.Equal("Roboto-Regular", TextAt("UISettingsMenu/Title").font.name);
        }

        // The system's language if the game has it, else the default; a text the language lacks comes from the
        // default language; a text nobody has shows its key.
        [Theory]
        [InlineData("Russian", "settings_sounds", "Звуки")]
        [InlineData("Russian", "sharing_subject", "My picture")]
        [InlineData("German", "settings_sounds", "Sounds")]
        [InlineData("Russian", "no_such_text", "no_such_text")]
        public void TextComesFromTheLanguageThenTheDefaultThenTheKey(string system, string key, string expected)
        {
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", system);
            StartServer();
            Boot();

            Assert.Equal(expected, LocalizationManager.GetValue(key));
        }

        // A bundle's own texts (UIDynamicLocalizationManager) in the text's letter case; a missing one shows its key.
        [Theory]
        [InlineData("title", "NORMAL", "Mixed Case")]
        [InlineData("title", "UPPER", "MIXED CASE")]
        [InlineData("title", "LOWER", "mixed case")]
        [InlineData("subtitle", "UPPER", "SUBTITLE")]
        public void BundleTextTakesItsLetterCase(string key, string letters, string expected)
        {
            StartServer();
            Boot();
            // Builds a prefab from JSON: a Bundle with a child T, whose UIDynamicLocalizationText
            // points its _text at T itself and takes the key and letter-case type from the
            // theory's data.
            var bundle = UnityEngine.Object.Instantiate(PrefabLoader.FromJson("{\"name\":\"Bundle\",\"children\":[{\"name\":\"T\",\"components\":[" +
                "{\"type\":\"Briralix.Localization.UIDynamicLocalizationText\",\"fields\":{\"_text\":{\"ref\":\"T\"},\"_key\":\"" + key +
                "\",\"_type\":\"" + letters + "\"}}]}]}"));

            // Only English texts are given, and they hold title alone. subtitle is missing, so its
            // key is shown, here upper-cased to SUBTITLE.
            Briralix.Localization.UIDynamicLocalizationManager.Create(bundle, new Dictionary<string, Dictionary<string, string>>
            {
                { "en", new Dictionary<string, string> { { "title", "Mixed Case" } } }
            });

            Assert.Equal(expected, bundle.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void RightToLeftLocaleMirrorsThePageTitle()
        {
            StartServer();
            var game = Boot();
            game.Click("UIMainTabBar/_settingsButton");
            var title = GameStart.FindByPath("UISettingsMenu/Title");
            var rect = (RectTransform)title.transform;
            // Sets a known offset to mirror: with the inverse anchor on, x should become -30 and y
            // should stay 5.
            rect.anchoredPosition = new Vector2(30, 5);
            // Changes the first locale in place, so finally resets it even if localising throws.
            // That keeps the shared config unchanged for other tests.
            game.GameConfig.LocalizationLocales[0].InverseAnchor = true;
            try
            {
                title.GetComponent<UILocalizationPivot>().ForceLocalize();
                title.GetComponent<Briralix.Localization.UIDynamicLocalizationText>().ForceLocalize();
            }
            finally
            {
                game.GameConfig.LocalizationLocales[0].InverseAnchor = false;
            }

            Assert.Equal(new Vector2(-30, 5), rect.anchoredPosition);
            Assert.Equal(-1f, rect.localScale.x);
            Assert.Equal(TextAnchor.MiddleRight, title.GetComponent<Text>().alignment);
        }
    }
}
