/*
 * Drives an animator bool named by _key, optionally activating or hiding the object with it.
 * _playing remembers the requested state, so OnEnable can replay it, and Play and Stop return
 * early when the state already matches, unless Play is forced.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class UILoading : MonoBehaviour
    {
        [SerializeField] private string _key = "loading";
        [SerializeField] private Animator _animator;
        [SerializeField] private bool _autoPlayOnEnable;
        [SerializeField] private bool _hideIfDisable;

        /// <summary>
        /// Requested state; it survives disabling, so OnEnable can resume.
        /// </summary>
        private bool _playing;

        public void Play(bool force = false)
        {
            if (!_playing || force)
            {
                _playing = true;

                if (_hideIfDisable)
                {
                    gameObject.SetActive(true);
                }

                if (_animator.enabled && gameObject.activeInHierarchy)
                {
                    _animator.SetBool(_key, true);
                }
            }
        }

        public void Stop(bool reset)
        {
            if (_playing)
            {
                _playing = false;

                // Without reset the animator is disabled rather than having its bool cleared, so
                // it stops updating in place.
                if (!reset)
                {
                    _animator.enabled = false;
                }
                else if (_animator.enabled && gameObject.activeInHierarchy)
                {
                    _animator.SetBool(_key, false);
                }

                if (_hideIfDisable)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void OnEnable()
        {
            _animator.enabled = true;

            if (_autoPlayOnEnable || _playing)
            {
                Play(true);
            }
        }

        private void OnDisable()
        {
            _animator.enabled = false;
            // The animator is always turned off here, but the playing state is cleared only with
            // autoplay, so a manual Play resumes after re-enabling.
            if (_autoPlayOnEnable)
            {
                Stop(true);
            }
        }
    }
}
