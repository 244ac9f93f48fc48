using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace Briralix.Ixvatec
{
    // The library page's list: the pictures of the chosen category (RuntimeGameConfig.CategoryItemKey).
    public class UIImageList : UIImageLoadingList<UIImageItem, ImageModel>
    {
        [Inject] private readonly RuntimeGameConfig _runtimeGameConfig;

        protected virtual void Start()
        {
            _signalBus.Subscribe<HideCompletedToggleSignal>(OnHideCompletedToggle);
            ShowCategory();
            _signalBus.Fire(new CheckDailyRewardSignal(false));
        }

        protected virtual void OnDestroy()
        {
            _signalBus.TryUnsubscribe<HideCompletedToggleSignal>(OnHideCompletedToggle);
        }

        public void ShowCategory()
        {
            var categories = _runtimeGameConfig.Categories.Categories;
            if (string.IsNullOrEmpty(RuntimeGameConfig.CategoryItemKey) || !categories.ContainsKey(RuntimeGameConfig.CategoryItemKey))
            {
                RuntimeGameConfig.CategoryItemKey = categories.Keys.FirstOrDefault();
            }

            var category = _runtimeGameConfig.Categories.GetItem(RuntimeGameConfig.CategoryItemKey);
            var images = new Dictionary<string, ImageModel>();
            if (category != null)
            {
                foreach (var key in category.Items.Where(ShowImage))
                {
                    images[key] = _runtimeGameConfig.Images.GetImage(key);
                }
            }

            DebugManager.LogFormat("Library: {0} ({1} pictures)", RuntimeGameConfig.CategoryItemKey, images.Count);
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
