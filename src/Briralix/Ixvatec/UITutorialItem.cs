/*
 * Advances a tutorial's finger animation and scroll-snap carousel by one page per call, and
 * reports when the last page is reached.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;

namespace Briralix.Ixvatec
{
    public class UITutorialItem : MonoBehaviour
    {
        [SerializeField] private ScrollSnapBase _scrollSnap;
        [SerializeField] private Animator _fingersAnimator;
        [SerializeField] private string _triggerName;

        public bool NextAction(int step)
        {
            _scrollSnap.gameObject.SetActive(true);
            _fingersAnimator.SetInteger(_triggerName, step);
            int nextIndex = _scrollSnap.CurrentPage + 1;
            if (nextIndex < _scrollSnap.ChildObjects.Length)
            {
                _scrollSnap.ChangePage(nextIndex);
            }

            // Reaching the final child hides the carousel and returns true; with 4 children, a
            // call from page 2 moves to page 3 and finishes.
            if (nextIndex == _scrollSnap.ChildObjects.Length - 1)
            {
                _scrollSnap.gameObject.SetActive(false);
                return true;
            }

            return false;
        }
    }
}
