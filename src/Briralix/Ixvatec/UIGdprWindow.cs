/*
 * Consent window shown as soon as Zenject initializes it. Accepting stores the terms-accepted
 * preference, hides the window and fires GdprInitializeSignal.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIGdprWindow : MonoBehaviour, IInitializable
    {
        [SerializeField] private Button _acceptButton;

        [Inject] private readonly SignalBus _signalBus;

        /// <summary>
        /// Static for other code to check; set in Initialize and never cleared.
        /// </summary>
        public static bool IsShownGdpr { get; private set; }

        public void Initialize()
        {
            IsShownGdpr = true;
            gameObject.SetActive(true);
            _acceptButton.onClick.AddListener(Accept);
        }

        private void Accept()
        {
            UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.UserAcceptTermsOfUse, true, true);
            gameObject.SetActive(false);
            _signalBus.Fire(new GdprInitializeSignal());
        }
    }
}
