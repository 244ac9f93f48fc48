/*
 * Plays sound effects and one music clip through a single AudioSource, gated by the sound and
 * music toggles in the runtime settings. The static methods forward to the instance that
 * registered itself in Initialize, and that instance survives scene loads. One-shot requests are
 * throttled per sound key, so a sound cannot restart until its previous clip's length has passed
 * in unscaled time. Starting music, and stopping the clip that is currently loaded, fire signals
 * on the SignalBus. Dispose stops the current clip and unloads it.
 */
using System.Collections.Generic;
using Briralix.Ixvatec;
using UnityEngine;
using Zenject;

namespace Briralix
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(AudioListener))]
    public class AudioManager : MonoBehaviour, IInitializable, System.IDisposable
    {
        public const string PrefabName = "AudioManager";

        /// <summary>
        /// Set by the first Initialize call that finds it empty; while it is null, the static entry
        /// points do nothing.
        /// </summary>
        private static AudioManager _instance;

        [SerializeField] private AudioListener _audioListener;
        [SerializeField] private AudioSource _audioSource;

        /// <summary>
        /// Maps each sound key to the unscaled time until which that sound counts as still playing.
        /// </summary>
        private readonly Dictionary<GameEnums.Sounds, float> _currentSounds = new Dictionary<GameEnums.Sounds, float>();

        [Inject]
        private readonly GameConfig _gameConfig;

        [Inject]
        private readonly RuntimeGameConfig _runtimeGameConfig;

        [Inject]
        private readonly SignalBus _signalBus;

        public static AudioManager Instance => _instance;

        public void Initialize()
        {
            // An instance that initializes while another is registered does not replace it and is
            // not kept across scene loads.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void Dispose()
        {
            StopAudio();
        }

        public static void PlayOneShot(GameEnums.Sounds sound)
        {
            if (Instance != null)
            {
                Instance.LocalPlayOneShot(sound);
            }
        }

        private void LocalPlayOneShot(GameEnums.Sounds sound)
        {
            // Sound keys missing from the config are ignored and get no throttle entry.
            if (_gameConfig.Sounds.ContainsKey(sound))
            {
                if (_currentSounds.ContainsKey(sound))
                {
                    // Example: a 1.5 s clip started at unscaled time 10 stores 11.5. A request at
                    // 11.0 returns here, and one at 11.6 plays. Unscaled time keeps the throttle
                    // running while Time.timeScale is 0.
                    if (_currentSounds[sound] >= Time.unscaledTime)
                    {
                        return;
                    }
                }
                else
                {
                    _currentSounds.Add(sound, 0);
                }

                var clip = _gameConfig.Sounds[sound];
                // The window is recorded before the sound toggle is checked, so throttling applies
                // even with sounds muted. A null clip stores the current time, which only blocks
                // further requests within the same frame.
                _currentSounds[sound] = Time.unscaledTime + (clip != null ? clip.length : 0f);

                PlayOneShot(clip);
            }
        }

        private void PlayOneShot(AudioClip clip)
        {
            if (_runtimeGameConfig.Settings.Sounds && clip != null)
            {
                _audioSource.PlayOneShot(clip);
            }
        }

        public void PlayAudio(AudioClip clip)
        {
            if (clip != null)
            {
                if (_runtimeGameConfig.Settings.Musics)
                {
                    // Stops the previous music clip before the new one is assigned and played.
                    if (_audioSource.clip != null)
                    {
                        _audioSource.Stop();
                    }

                    _audioSource.clip = clip;
                    _audioSource.Play();
                }

                // Fires whether or not music is enabled, so listeners hear about every non-null
                // clip request.
                _signalBus.Fire(new OnPlayAudioClipSignal(clip));
            }
        }

        public bool StopAudio(AudioClip clip)
        {
            // Acts only when the given clip is the one loaded and returns false otherwise. Unlike
            // the private StopAudio, it leaves the clip assigned.
            if (_audioSource != null && _audioSource.clip == clip)
            {
                // With the listener disabled, playback is not stopped, but the signal still fires
                // and true is returned.
                if (_audioListener != null && _audioListener.enabled)
                {
                    _audioSource.Stop();
                }

                _signalBus.Fire(new OnStopAudioClipSignal(clip));
                return true;
            }

            return false;
        }

        private void StopAudio()
        {
            // Clearing the clip makes later Pause and UnPause calls do nothing, because both
            // require an assigned clip.
            if (_audioListener != null && _audioListener.enabled && _audioSource != null && _audioSource.clip != null)
            {
                _audioSource.Stop();
                _audioSource.clip = null;
            }
        }

        public static void Pause()
        {
            if (Instance != null)
            {
                Instance.LocalPause();
            }
        }

        private void LocalPause()
        {
            if (_audioListener != null && _audioListener.enabled && _audioSource != null && _audioSource.clip != null)
            {
                _audioSource.Pause();
            }
        }

        public static void UnPause()
        {
            if (Instance != null)
            {
                Instance.LocalUnPause();
            }
        }

        private void LocalUnPause()
        {
            // Resumes only when the listener is enabled and a clip is assigned, which mirrors the
            // pause condition.
            if (_audioListener.enabled && _audioSource.clip != null)
            {
                _audioSource.UnPause();
            }
        }
    }
}
