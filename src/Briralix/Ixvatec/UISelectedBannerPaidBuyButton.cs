/*
 * Paid-banner buy button with a highlight state: SetActive plays every tweener with the given
 * flag, so selecting and deselecting share one set of animations.
 */
namespace Briralix.Ixvatec
{
    public class UISelectedBannerPaidBuyButton : UIPaidBannerBuyButton
    {
        [UnityEngine.SerializeField]
        private IUITweener[] _tweeners;

        public void SetActive(bool activate, CoroutineManager coroutineManager)
        {
            foreach (var tweener in _tweeners)
            {
                tweener.Play(activate, coroutineManager);
            }
        }
    }
}
