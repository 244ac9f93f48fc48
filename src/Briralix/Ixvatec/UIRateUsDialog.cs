/*
 * Shows a rating prompt when a ShowRateUsDialogSignal arrives, either as the platform's native
 * review request or as this star dialog. Initialize wires the star and close buttons, subscribes
 * to the signal and hides the dialog, so it must run before any signal is fired. The native path
 * and any star tap both record in user prefs that the prompt was opened.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIRateUsDialog : MonoBehaviour, IInitializable
    {
        private const string StoreUrl = "https://play.google.com/store/apps/details?id=";
        private const int HighRatingStars = 4;

        [SerializeField] private Button[] _starButtons;
        [SerializeField] private Button _closeButton;

        [Inject] private readonly GameConfig _gameConfig;
        [Inject] private readonly NativePopupManager _nativePopupManager;
        [Inject] private readonly SignalBus _signalBus;

        public void Initialize()
        {
            for (var i = 0; i < _starButtons.Length; i++)
            {
                // Copied on each pass so that every listener keeps its own count, 1 for the first
                // button.
                var stars = i + 1;
                _starButtons[i].onClick.AddListener(() => OnStarsClick(stars));
            }
            _closeButton.onClick.AddListener(() => Close("close"));
            _signalBus.Subscribe<ShowRateUsDialogSignal>(Open);
            gameObject.SetActive(false);
        }

        private void Open(ShowRateUsDialogSignal signal)
        {
            AnalyticsManager.LogRateUsShown(signal.Force);
            if (signal.UseNativeRateUs)
            {
                _nativePopupManager.RequestReview();
                UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.rate_us_opened, true, true);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        private void OnStarsClick(int stars)
        {
            AnalyticsManager.LogRateUs(stars);
            UserPrefsManager.SetBoolean(GameEnums.UserPrefsKeys.rate_us_opened, true, true);
            // Four or more stars open the store page for the configured app id; fewer stars close
            // the dialog and log a low rating.
            if (stars >= HighRatingStars)
            {
                InternetManager.OpenURL(StoreUrl + _gameConfig.AndroidUrlId);
                AnalyticsManager.LogRateUsRedirect(stars - 1);
                gameObject.SetActive(false);
            }
            else
            {
                Close("low_rating");
            }
        }

        private void Close(string action)
        {
            AnalyticsManager.LogRateUs(action);
            gameObject.SetActive(false);
        }
    }
}
