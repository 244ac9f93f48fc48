/*
 * Feeds the localization system from injected game configuration: current and default localization
 * models and keys, the locale entry to use, and text with bracketed remote-config names swapped
 * for their values. Instance creates and caches one wrapper on first read, and the setter replaces
 * it.
 */
using Briralix.Localization;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Zenject;

namespace Briralix.Ixvatec.Localization
{
    class LocalizationWrapper : ILocalizationWrapper
    {
        public static ILocalizationWrapper Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                ILocalizationWrapper iLocalizationWrapper = new LocalizationWrapper();
                _instance = iLocalizationWrapper;
                return iLocalizationWrapper;
            }
            set { _instance = value; }
        }

        [Inject]
        private readonly GameConfig _gameConfig;
        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;

        protected override LocalizationModel getLocalization()
        {
            return _runtimeGameConfig.Localization;
        }

        protected override string getLocalizationKey()
        {
            return _gameConfig.GetLocalizationKey();
        }

        protected override LocalizationModel getDefaultLocalization()
        {
            return _runtimeGameConfig.DefaultLocalization;
        }

        protected override string getDefaultLocalizationKey()
        {
            return _gameConfig.DefaultLocalizationKey;
        }

        protected override string replaceRemoteConfigValues(string text)
        {
            // Matches a bracketed run of word characters, such as "[MaxLives]", and group 1 holds
            // the name without brackets.
            var regex = new Regex(@"\[([\w\d_]+)\]");
            var matches = regex.Matches(text);
            foreach (Match m in matches)
            {
                GameEnums.RemoteConfigs enumKey;

                // Names that don't parse as a RemoteConfigs member stay in the text unchanged;
                // this TryParse overload is case-sensitive and also accepts numeric text.
                if (Enum.TryParse(m.Groups[1].Value, out enumKey))
                {
                    // Replace swaps every occurrence of the token at once, so repeats of a token
                    // are all handled on its first match.
                    text = text.Replace(m.Value, _gameConfig.GetRemoteConfigValue(enumKey));
                }
            }
            return text;
        }

        protected override LocalizationItem getLocalizationItem(string locale)
        {
            // An entry that lists the locale among its Keys wins. Otherwise the first entry with
            // no keys is the catch-all, and null is returned if there is none.
            var loc = _gameConfig.LocalizationLocales.FirstOrDefault(i => i.Keys.Contains(locale));
            if (loc == null)
            {
                loc = _gameConfig.LocalizationLocales.FirstOrDefault(i => i.Keys.Length == 0);
            }

            return loc;
        }
    }
}
