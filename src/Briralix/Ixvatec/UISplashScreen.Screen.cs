/*
 * Shows or hides one splash-screen panel by toggling the GameObject of its Transform, and drives
 * the panel's tweeners as a group. PlayAnimation and StopAnimation walk the whole Tweeners array
 * in order, and showing or hiding is kept separate from animating.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public partial class UISplashScreen
    {
        [System.Serializable]
        public class Screen
        {
            [SerializeField] public Transform Transform;
            [SerializeField] public IUITweener[] Tweeners;

            public void Active()
            {
                SetActive(true);
            }

            public void Deactive()
            {
                SetActive(false);
            }

            public void PlayAnimation(MonoBehaviour coroutineManager)
            {
                foreach(var tweener in Tweeners)
                {
                    tweener.Reset();
                    // coroutineManager is passed unchanged to every tweener's Play, each time with
                    // true.
                    tweener.Play(true, coroutineManager);
                }
            }

            /// <summary>
            /// reset is passed as-is to each tweener's Stop. The panel's active state is not
            /// changed.
            /// </summary>
            public void StopAnimation(bool reset = false)
            {
                foreach(var tweener in Tweeners)
                {
                    tweener.Stop(reset);
                }
            }

            /// <summary>
            /// Active and Deactive both come here, so Transform must be assigned before either is
            /// called.
            /// </summary>
            private void SetActive(bool status)
            {
                Transform.gameObject.SetActive(status);
            }
        }
    }
}
