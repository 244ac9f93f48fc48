/*
 * A tap plays a sound, logs the banner type and target, then acts on the type. It opens a paid
 * banner, opens a link, or opens the image named by LinkTo, unlocking it first for the unlock
 * type. OpenImage puts premium images behind the paid banner when there is no subscription and
 * loads the viewer only on a true result. LoadViewer sets the daily date and coloring mode in the
 * runtime config before loading.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    /// <summary>
    /// A banner at the top of the library (loaded from its asset bundle, so not injected): a tap does what its
    /// TopBannerModel says.
    /// </summary>
    public class UITopBanner : IBannerBase
    {
        [SerializeField] private Button _button;

        private void Awake()
        {
            _button.onClick.AddListener(OnClick);
        }

        protected override void OnInitialize()
        {
        }

        private void OnClick()
        {
            AudioManager.PlayOneShot(GameEnums.Sounds.Buttons);
            // The event name is the type in lower case after a prefix, so OPEN_LINK gives
            // top_banner_open_link.
            AnalyticsManager.LogTopBannerClickEvent(Name, "top_banner_" + _bannerItem.Type.ToString().ToLower(), _bannerItem.LinkTo);
            switch (_bannerItem.Type)
            {
                case GameEnums.TopBannerType.OPEN_BANNER:
                    // The paid banner's result is ignored here.
                    UIPaidBannerManager.Instance.OpenBanner(_bannerItem.LinkTo, result => { }, GameEnums.BannerPlacements.premium_image);
                    break;
                case GameEnums.TopBannerType.OPEN_LINK:
                    InternetManager.OpenURL(_bannerItem.LinkTo);
                    break;
                case GameEnums.TopBannerType.UNLOCK_IMAGE:
                    RuntimeGameConfig.Instance.UnlockImage(_bannerItem.LinkTo, "top_banner");
                    OpenImage();
                    break;
                case GameEnums.TopBannerType.OPEN_IMAGE:
                // DAILY takes the same image path as OPEN_IMAGE.
                case GameEnums.TopBannerType.DAILY:
                    OpenImage();
                    break;
            }
        }

        private void OpenImage()
        {
            var image = RuntimeGameConfig.Instance.Images.GetImage(_bannerItem.LinkTo);
            if (RuntimeGameConfig.Instance.IsPremium(image) && !IAPManager.Instance.HasSubscription())
            {
                UIPaidBannerManager.Instance.OpenBanner(result =>
                {
                    if (result)
                    {
                        LoadViewer(image);
                    }
                }, GameEnums.BannerPlacements.premium_image);
                return;
            }

            LoadViewer(image);
        }

        private void LoadViewer(ImageModel image)
        {
            RuntimeGameConfig.DailyDate = image.DailyDate;
            // An image already in progress opens in continue mode; any other image opens in
            // coloring mode.
            RuntimeGameConfig.ImageColoringMode = RuntimeGameConfig.Instance.IsImageInprogress(_bannerItem.LinkTo)
                ? GameEnums.ImageColoringMode.Continue
                : GameEnums.ImageColoringMode.Coloring;
            SceneLoader.Instance.LoadViewer(_bannerItem.LinkTo, false, "top_banner");
        }
    }
}
