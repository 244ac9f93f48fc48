/*
 * Moves the image under a given parent as its first child, lifts a target transform inside it, and
 * fades the image in or out. Reset hands the target back to the parent that Activate stored.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// Активирует и деактивирует белый задний фон. После сброса опорный объект возвращается в парента.
    /// </summary>
    public class UIWhiteBackgroundImage : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private IUITweener _backgroundTweener;

        [Inject]
        private readonly CoroutineManager _coroutineManager;

        private Transform _target;
        private Transform _parent;

        public void Activate(Transform parent, Transform target)
        {
            // While raycasts are caught, clicks cannot reach UI drawn behind the image.
            _image.raycastTarget = true;
            _parent = parent;
            _target = target;
            transform.SetParent(parent, false);
            // True keeps the target's on-screen position while it changes parent.
            target.SetParent(transform, true);
            transform.SetSiblingIndex(0);

            _backgroundTweener.Play(true, _coroutineManager, null);
        }

        public void Deactivate()
        {
            _image.raycastTarget = false;

            _backgroundTweener.Play(false, _coroutineManager, null);
        }

        public void Reset()
        {
            // Before any Activate the target is null, so only the image is detached.
            if (_target != null)
            {
                _target.SetParent(_parent, true);
            }

            transform.SetParent(null, false);
            transform.SetSiblingIndex(0);
        }
    }
}
