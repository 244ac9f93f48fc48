/*
 * Wires the three tab buttons so each tap logs the tap and switches the one open page to the
 * library list, the calendar or the settings menu. Start hides the other two pages and marks the
 * library as open, so OpenPage always has a page to leave. Pages that are UIMainTabPage switch
 * through Activate and Deactivate; other pages switch by their GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    // The main menu's tabs: one button per page; the menu opens on the library.
    public class UIMainTabBar : MonoBehaviour
    {
        [SerializeField] private Button _libraryButton;
        [SerializeField] private Button _dailyButton;
        [SerializeField] private Button _settingsButton;

        [Inject] private readonly UIImageList _imageList;
        [Inject] private readonly CalendarController _calendar;
        [Inject] private readonly UISettingsMenu _settingsMenu;

        /// <summary>
        /// The page now shown. Start sets it to the library, and each switch replaces it.
        /// </summary>
        private Component _openPage;

        private void Start()
        {
            _libraryButton.onClick.AddListener(() => OpenPage(_imageList, AnalyticsManager.LogLibraryTapped, AnalyticsManager.LogLibraryShown));
            _dailyButton.onClick.AddListener(() => OpenPage(_calendar, AnalyticsManager.LogDailyTapped, AnalyticsManager.LogDailyShown));
            _settingsButton.onClick.AddListener(() => OpenPage(_settingsMenu, AnalyticsManager.LogSettingsTapped, null));
            _calendar.gameObject.SetActive(false);
            _settingsMenu.gameObject.SetActive(false);
            _openPage = _imageList;
        }

        // Leaves the open page and opens the chosen one (a UIMainTabPage by Deactivate / Activate, others by hiding).
        private void OpenPage(Component page, Action logTapped, Action logShown)
        {
            logTapped();
            // Tapping the tab that is already open still logs the tap but leaves the page as it
            // is.
            if (page == _openPage)
            {
                return;
            }

            if (_openPage is UIMainTabPage openTabPage)
            {
                openTabPage.Deactivate();
            }
            else
            {
                _openPage.gameObject.SetActive(false);
            }

            _openPage = page;
            if (page is UIMainTabPage tabPage)
            {
                tabPage.Activate();
            }
            else
            {
                page.gameObject.SetActive(true);
                logShown();
            }
        }
    }
}
