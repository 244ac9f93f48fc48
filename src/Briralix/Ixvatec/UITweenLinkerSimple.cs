using UnityEngine;

namespace Briralix.Ixvatec
{
    /// <summary>Takes its tweeners' start and finish values once the layout has settled.</summary>
    public class UITweenLinkerSimple : MonoBehaviour
    {
        [SerializeField] private IUITweener[] _tweeners;

        public void Initialize()
        {
            foreach (var tweener in _tweeners)
            {
                tweener.InitializeValues(true);
            }
        }
    }
}
