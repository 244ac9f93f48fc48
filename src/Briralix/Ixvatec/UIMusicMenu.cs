using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIMusicMenu : MonoBehaviour, IInitializable
    {
        [SerializeField] private Button _closeButton;

        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly SignalBus _signalBus;

        public void Initialize()
        {
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
            _signalBus.Subscribe<UnlockMusicSignal>(OnUnlockMusic);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            AnalyticsManager.LogOpenMusicMenu();
            RuntimeGameConfig.NewUnlockedMusics = 0;
            gameObject.SetActive(true);
        }

        // Unlocks the first locked premium track (by priority), then goes on as the caller asks.
        private void OnUnlockMusic(UnlockMusicSignal signal)
        {
            var music = _runtimeGameConfig.Musics.Items
                .Where(m => m.Value.Premium && !_runtimeGameConfig.UnlockedMusics.ContainsKey(m.Key))
                .OrderBy(m => m.Value.Priority).FirstOrDefault();
            if (music.Value != null)
            {
                _runtimeGameConfig.UnlockedMusics.Add(music.Key, DateTime.UtcNow);
                RuntimeGameConfig.NewUnlockedMusics++;
                AnalyticsManager.LogUnlockMusic(music.Key);
            }
            signal.Callback();
        }
    }
}
