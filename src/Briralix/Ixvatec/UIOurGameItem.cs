/*
 * Shows one entry of the other-games list. SetItem fills the title from the item's per-language
 * title map. LoadImage asks the file manager for the preview only when none is shown or loading. A
 * tap plays a sound and opens the entry's Android store link. The image is decoded with the
 * config's app image format and size.
 */
using System.Collections.Generic;
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    /// <summary>One of the studio's other games in UIOurGamesList: its icon and title; a tap opens its store page.</summary>
    public class UIOurGameItem : UIImageLoadingItem<OurGamesModel.OurGameModel>
    {
        [SerializeField] private Button _button;
        [SerializeField] private Text _title;

        protected override void Awake()
        {
            base.Awake();
            _button.onClick.AddListener(OnClick);
        }

        public override void SetItem(string listType, KeyValuePair<string, OurGamesModel.OurGameModel> item)
        {
            base.SetItem(listType, item);
            string title;
            // Takes the title for the current language and falls back to the default language's
            // title; if neither key exists, title ends up null.
            if (!item.Value.Title.TryGetValue(ILocalizationWrapper.GetLocalizationKey(), out title))
            {
                item.Value.Title.TryGetValue(ILocalizationWrapper.GetDefaultLocalizationKey(), out title);
            }

            _title.text = title;
        }

        protected override void LoadImage()
        {
            // The flag stops a second request while one is pending; the byte callback resets it.
            if (!_loadingTexture && _image.texture == null)
            {
                _loadingTexture = true;
                _fileManager.LoadCollectionPreviewTexture(GetItemId, GameEnums.ImageListMode.OurGames, _imageItem.Value.Image, bytes =>
                {
                    _loadingTexture = false;
                    textureBytes = bytes;
                }, SetImage);
            }
        }

        protected override void SetImage(ref byte[] bytes)
        {
            SetImage(ref bytes, _gameConfig.AppsImageFormat, _gameConfig.AppsImageSize);
        }

        private void OnClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            UIOurGamesList.OpenStoreLink(_imageItem.Value.Links.Android);
        }
    }
}
