/*
 * Runs a two-position on/off switch built on a scroll-snap control, where page 0 means enabled and
 * page 1 means disabled. Initialize picks the starting page, makes the button flip pages and
 * listens for page changes. Each page change stores the new state, drives the color tween and
 * reports the state through the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Briralix.Ixvatec
{
    public class UIToggler : MonoBehaviour
    {
        [SerializeField]
        protected string _itemId;

        [SerializeField]
        protected UnityEngine.UI.Button _button;
        [SerializeField]
        protected ScrollSnapBase _scrollSnap;
        [SerializeField]
        protected UIImageColorTween _tweener;

        protected bool _enable;

        protected System.Action<bool> _callback;
        protected CoroutineManager _coroutineManager;

        public virtual bool IsEnable 
        {
            set
            {
                // This only requests a page change; _enable is updated later, when
                // OnSelectionPageChangedEvent fires.
                if (_enable != value)
                {
                    SetStatus(value);
                }
            }
            get
            {
                return _enable;
            }
        }

        public virtual void Initialize(bool state, CoroutineManager coroutineManager, System.Action<bool> callback)
        {
            // If any required field is missing, it returns before storing the state or callback
            // and before wiring any listeners.
            if (string.IsNullOrEmpty(_itemId) || _scrollSnap == null || _button == null)
            {
                return;
            }

            // True starts on page 0 and false on page 1.
            _scrollSnap.StartingScreen = state ? 0 : 1;
            if (coroutineManager != null)
            {
                SetCoroutineManager(coroutineManager);

                _coroutineManager.StartCoroutine(InitializeCoroutine());
            }
            else if (_scrollSnap.StartingScreen == 0)
            {
                // With no coroutine manager, the tween is set straight to 1 when starting enabled
                // instead of being played.
                _tweener.OnTween(1f);
            }

            _enable = state;
            _callback = callback;
            _button.onClick.AddListener(() =>
            {
                OnButtonRightClick();
            });
            _scrollSnap.OnSelectionPageChangedEvent.AddListener(OnSelectionPageChangedEvent);
        }

        public void SetCoroutineManager(CoroutineManager coroutineManager)
        {
            _coroutineManager = coroutineManager;
        }

        protected virtual IEnumerator InitializeCoroutine()
        {
            // Waits one frame before checking the starting page and playing the tween.
            yield return null;
            if (_scrollSnap.StartingScreen == 0)
            {
                _tweener.Play(true, _coroutineManager);
            }
        }

        public virtual void Disable()
        {
            _button.transform.parent.gameObject.SetActive(false);
        }

        protected virtual void OnButtonRightClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.BUTTON);
            // 1 minus CurrentPage flips between the two pages, so page 1 becomes 0 and page 0
            // becomes 1.
            _scrollSnap.ChangePage(1 - _scrollSnap.CurrentPage);
        }

        protected virtual void SetStatus(bool status)
        {
            int page = status ? 0 : 1;
            _scrollSnap.ChangePage(page);
        }

        protected virtual void OnSelectionPageChangedEvent(int page)
        {
            bool newStatus = page == 0;
            _enable = newStatus;
            if (_coroutineManager != null)
            {
                _tweener.Play(newStatus, _coroutineManager);
            }
            else
            {
                // Page 0 gives a tween value of 1, and page 1 gives 0.
                _tweener.OnTween(1 - page);
            }
            _callback(newStatus);
        }
    }
}
