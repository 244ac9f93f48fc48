// Stand-in for UnityEngine.AudioSource and AudioListener (Unity engine): playback state over simulated time, each play logged.
using System;
using Stubs;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _mute;
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private double _clipEnd;
        [NonSerialized] private double _pausedRemaining;
        [NonSerialized] private double _oneShotEnd;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        private static double Now
        {
            get { return Time.unscaledTime; }
        }

        // True while the clip (or a one-shot) is sounding in simulated time; false when paused or stopped.
        public bool isPlaying
        {
            get
            {
                if (_paused)
                {
                    return false;
                }
                bool clipPlaying = _playing && _clip != null && (_loop || Now < _clipEnd);
                return clipPlaying || Now < _oneShotEnd;
            }
        }

        public float time
        {
            get
            {
                if (!_playing || _clip == null || _clip.length <= 0f)
                {
                    return 0f;
                }
                double remaining = _paused ? _pausedRemaining : _clipEnd - Now;
                double t = _clip.length - remaining;
                return _loop ? (float)(((t % _clip.length) + _clip.length) % _clip.length) : (float)Math.Max(0, Math.Min(_clip.length, t));
            }
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            _playing = true;
            _paused = false;
            _clipEnd = Now + _clip.length;
            StubLog.Record("Audio", "play " + _clip.name);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            // This stub ignores volumeScale, because no sound is mixed; Unity scales the
            // one-shot's loudness by it.
            _oneShotEnd = Math.Max(_oneShotEnd, Now + clip.length);
            StubLog.Record("Audio", "play " + clip.name + " (one shot)");
        }

        public void Stop()
        {
            if (_playing || Now < _oneShotEnd)
            {
                StubLog.Record("Audio", "stop " + (_clip != null ? _clip.name : ""));
            }
            _playing = false;
            _paused = false;
            _oneShotEnd = 0;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _paused = true;
                _pausedRemaining = _clipEnd - Now;
                StubLog.Record("Audio", "pause " + (_clip != null ? _clip.name : ""));
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _clipEnd = Now + _pausedRemaining;
                StubLog.Record("Audio", "unpause " + (_clip != null ? _clip.name : ""));
            }
        }
    }

    public class AudioListener : Behaviour
    {
        private static float _volume = 1f;

        static AudioListener()
        {
            Engine.OnReset += () =>
            {
                _volume = 1f;
                pause = false;
            };
        }

        public static float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public static bool pause { get; set; }
    }
}
