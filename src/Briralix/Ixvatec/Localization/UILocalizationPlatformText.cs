using System;
using Briralix.Localization;
using Zenject;

namespace Briralix.Ixvatec.Localization
{
    public class UILocalizationPlatformText : UILocalizationTextAbstract
    {
        [Inject] private readonly GameConfig _gameConfig;

        [UnityEngine.SerializeField] private string _key;

        protected override void Localize()
        {
            var link = _gameConfig.PlatformLinks.Find(l => l.Key == _key);
            Text.text = ProcessText(LocalizationManager.GetValue(link != null ? link.PlatformKey : _key), _type);
            Text.alignment = LocalizationManager.GetTextAnchor(Text.alignment);
        }

        [Serializable]
        public class LinkModel
        {
            public string Key;
            public string AndroidKey;
            public string IosKey;

#if UNITY_ANDROID
            public string PlatformKey => AndroidKey;
#else
            public string PlatformKey => IosKey;
#endif
        }
    }
}
