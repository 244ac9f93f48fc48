/*
 * Wraps a share button and a loading indicator. Active maps to the button's interactable state,
 * and PlayLoading and StopLoading show or hide the indicator without touching the button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    public class UISharingButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _loading;

        public bool Active
        {
            get => _button.interactable;
            set => _button.interactable = value;
        }

        public void ButtonAddListener(UnityAction call)
        {
            _button.onClick.AddListener(call);
        }

        public void PlayLoading()
        {
            _loading.SetActive(true);
        }

        public void StopLoading()
        {
            _loading.SetActive(false);
        }
    }
}
