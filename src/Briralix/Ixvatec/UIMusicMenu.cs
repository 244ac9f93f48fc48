/*
 * Lists the music tracks and plays a tapped unlocked one as background music. Initialize wires the
 * buttons, subscribes to the unlock signal and hides the menu. Open builds the items once, in
 * priority order, then refreshes the lock overlays. _locks maps each track key to its lock object.
 * UpdateLocks recomputes all of them from the unlocked set and the subscription. OnUnlockMusic
 * only changes the config, so its effect shows at the next UpdateLocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIMusicMenu : MonoBehaviour, IInitializable
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _unlockAllButton;
        [SerializeField] private Button _itemTemplate;

        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly SignalBus _signalBus;
        [Inject] private readonly FileManager _fileManager;
        [Inject] private readonly AudioManager _audioManager;
        [Inject] private readonly IAPManager _iapManager;
        [Inject] private readonly UIPaidBannerManager _paidBannerManager;

        // The tracks' items by key, each with its lock.
        private readonly Dictionary<string, GameObject> _locks = new Dictionary<string, GameObject>();
        /// <summary>
        /// The clip from the last tap, used to stop it or to detect a second tap on the playing
        /// track.
        /// </summary>
        private AudioClip _clip;

        public void Initialize()
        {
            // Closing only hides the menu, so items and _locks survive until the next Open.
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
            _signalBus.Subscribe<UnlockMusicSignal>(OnUnlockMusic);
            _unlockAllButton.onClick.AddListener(() =>
            {
                AnalyticsManager.LogUnlockAllMusicTapped();
                // The locks are recomputed whatever the banner returns, so a bought subscription
                // clears them through IsUnlocked.
                _paidBannerManager.OpenBanner(result => UpdateLocks(), GameEnums.BannerPlacements.premium_image);
            });
            // The template stays inactive as the source of clones, and CreateItem activates each
            // copy.
            _itemTemplate.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            AnalyticsManager.LogOpenMusicMenu();
            // Resets the static count that OnUnlockMusic raises.
            RuntimeGameConfig.NewUnlockedMusics = 0;
            // Items are built on the first Open only, and later Opens just refresh the locks.
            if (_locks.Count == 0)
            {
                foreach (var music in _runtimeGameConfig.Musics.Items.OrderBy(m => m.Value.Priority))
                {
                    CreateItem(music.Key, music.Value);
                }
            }

            UpdateLocks();
            gameObject.SetActive(true);
        }

        private void CreateItem(string key, MusicsModel.MusicModel music)
        {
            // Cloning under the template's parent puts the item into the same layout.
            var item = Instantiate(_itemTemplate, _itemTemplate.transform.parent);
            item.name = key;
            item.gameObject.SetActive(true);
            item.GetComponentInChildren<Text>(true).text = LocalizationManager.GetValue(music.Title);
            var cover = item.GetComponentInChildren<RawImage>(true);
            _fileManager.LoadMusicTexture(key, music.Image, texture => cover.texture = texture);
            item.onClick.AddListener(() => OnItemClick(key, music));
            // Each item needs a child named "Lock", otherwise Find returns null and this line
            // throws.
            _locks.Add(key, item.transform.Find("Lock").gameObject);
        }

        private bool IsUnlocked(string key)
        {
            // Unlocked means not premium, unlocked before, or covered by an active subscription.
            return !_runtimeGameConfig.Musics.Items[key].Premium || _runtimeGameConfig.UnlockedMusics.ContainsKey(key)
                   || _iapManager.HasSubscription();
        }

        private void UpdateLocks()
        {
            foreach (var item in _locks)
            {
                item.Value.SetActive(!IsUnlocked(item.Key));
            }

            // The button shows only while some track is locked; for example, with a subscription
            // every lock is off and it hides.
            _unlockAllButton.gameObject.SetActive(_locks.Keys.Any(k => !IsUnlocked(k)));
        }

        // A tap plays an unlocked track as the background music; a tap on the playing track stops it.
        private void OnItemClick(string key, MusicsModel.MusicModel music)
        {
            if (!IsUnlocked(key))
            {
                return;
            }

            // Because of &&, StopAudio runs whenever a clip exists, so tapping another track stops
            // the current one and then loads the new one.
            if (_clip != null && _audioManager.StopAudio(_clip) && RuntimeGameConfig.MusicItemKey == key)
            {
                RuntimeGameConfig.MusicItemKey = null;
                return;
            }

            // The key and _clip change only inside the callback, once the clip has arrived.
            _fileManager.LoadAudio(music.File, clip =>
            {
                _clip = clip;
                RuntimeGameConfig.MusicItemKey = key;
                _audioManager.PlayAudio(clip);
                AnalyticsManager.LogPlayMusic(key);
            });
        }

        // Unlocks the first locked premium track (by priority), then goes on as the caller asks.
        private void OnUnlockMusic(UnlockMusicSignal signal)
        {
            var music = _runtimeGameConfig.Musics.Items
                .Where(m => m.Value.Premium && !_runtimeGameConfig.UnlockedMusics.ContainsKey(m.Key))
                .OrderBy(m => m.Value.Priority).FirstOrDefault();
            // With no locked premium track left, FirstOrDefault yields a default pair whose Value
            // is null.
            if (music.Value != null)
            {
                _runtimeGameConfig.UnlockedMusics.Add(music.Key, DateTime.UtcNow);
                RuntimeGameConfig.NewUnlockedMusics++;
                AnalyticsManager.LogUnlockMusic(music.Key);
            }
            // The callback runs even when nothing was unlocked.
            signal.Callback();
        }
    }
}
