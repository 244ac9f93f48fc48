/*
 * Fires a configurable Animator trigger to play a result animation and can start a confetti
 * particle system, each step doing nothing when its component is unassigned.
 */
using UnityEngine;

namespace Briralix.Ixvatec
{
    public class ResultAnimator : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        /// <summary>
        /// Must match a trigger parameter in the assigned Animator's controller for Play to have
        /// any effect.
        /// </summary>
        [SerializeField] private string _triggerName = "trigger";
        [SerializeField] private ParticleSystem _confettiParticles;
        [SerializeField] public GameEnums.Sounds _sound;

        public void Play()
        {
            if (_animator != null)
            {
                _animator.SetTrigger(_triggerName);
            }
        }

        private void PlayParticles()
        {
            if (_confettiParticles != null)
            {
                _confettiParticles.Play();
            }
        }
    }
}
