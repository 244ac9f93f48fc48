/*
 * Start builds category buttons from a template once and shows a category. The shown pictures are
 * rebuilt when a category is tapped, when the hide-completed toggle fires, or when an unlock check
 * is signalled. ShowCategory falls back to the first category if the stored key is empty or
 * unknown. It filters that category's pictures and hands them to the base list's Initialize. Start
 * also requests a non-forced daily reward check.
 */
using System.Collections.Generic;
using System.Linq;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Briralix.Ixvatec
{
    // The library page's list: the pictures of the chosen category (RuntimeGameConfig.CategoryItemKey).
    public class UIImageList : UIImageLoadingList<UIImageItem, ImageModel>
    {
        [SerializeField] private Button _baseCategoryButton;

        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;
        [Inject] private readonly LocalizationManager _localizationManager;

        protected virtual void Start()
        {
            _signalBus.Subscribe<HideCompletedToggleSignal>(OnHideCompletedToggle);
            _signalBus.Subscribe<CheckUnlockedImageSignal>(ShowCategory);
            CreateCategoryButtons();
            ShowCategory();
            // Non-forced: the reward menu opens only if enough time has passed.
            _signalBus.Fire(new CheckDailyRewardSignal(false));
        }

        protected virtual void OnDestroy()
        {
            _signalBus.TryUnsubscribe<HideCompletedToggleSignal>(OnHideCompletedToggle);
            _signalBus.TryUnsubscribe<CheckUnlockedImageSignal>(ShowCategory);
        }

        // One button per category, in their order, made from the template button.
        private void CreateCategoryButtons()
        {
            foreach (var category in _runtimeGameConfig.Categories.Categories)
            {
                // Clones share the template's parent, so they sit beside it; the template itself
                // is hidden afterwards.
                var button = Instantiate(_baseCategoryButton, _baseCategoryButton.transform.parent);
                button.name = category.Key;
                button.GetComponentInChildren<Text>().text = _localizationManager.GetValue(category.Value.Title);
                // The foreach variable is fresh on each pass, so each button captures its own
                // category.
                button.onClick.AddListener(() => OnCategoryClick(category.Key));
            }

            _baseCategoryButton.gameObject.SetActive(false);
        }

        private void OnCategoryClick(string key)
        {
            AnalyticsManager.LogCategoryTapped(key);
            // Tapping the current category is logged but does not rebuild the list.
            if (key == RuntimeGameConfig.CategoryItemKey)
            {
                return;
            }

            RuntimeGameConfig.CategoryItemKey = key;
            ShowCategory();
            AnalyticsManager.LogShowCategory(key);
        }

        public void ShowCategory()
        {
            var categories = _runtimeGameConfig.Categories.Categories;
            // A key left from a category no longer in config resets to the first; with no
            // categories the key becomes null.
            if (string.IsNullOrEmpty(RuntimeGameConfig.CategoryItemKey) || !categories.ContainsKey(RuntimeGameConfig.CategoryItemKey))
            {
                RuntimeGameConfig.CategoryItemKey = categories.Keys.FirstOrDefault();
            }

            var category = _runtimeGameConfig.Categories.GetItem(RuntimeGameConfig.CategoryItemKey);
            var images = new Dictionary<string, ImageModel>();
            if (category != null)
            {
                // Kept only if unlocked, and not completed when hide-completed is on.
                foreach (var key in category.Items.Where(ShowImage))
                {
                    // Keyed by picture, so a key listed twice in a category shows once.
                    images[key] = _runtimeGameConfig.Images.GetImage(key);
                }
            }

            DebugManager.LogFormat("Library: {0} ({1} pictures)", RuntimeGameConfig.CategoryItemKey, images.Count);
            // Nothing is done with the completion result.
            Initialize(RuntimeGameConfig.CategoryItemKey, images, result => { });
        }

        private bool ShowImage(string key)
        {
            return _runtimeGameConfig.IsUnlockedImage(key) &&
                   !(_runtimeGameConfig.Settings.HideCompleted && _runtimeGameConfig.IsImageCompleted(key));
        }

        private void OnHideCompletedToggle()
        {
            ShowCategory();
        }
    }
}
