/*
 * Buy button for a selected banner that, when the base platform check passes, shows either the
 * free-trial label or the one-week label, depending on a runtime config flag. The check's result
 * is returned unchanged.
 */
using Briralix.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    public class UISelectedBannerFreeBuyButton : UISelectedBannerPaidBuyButton
    {
        [SerializeField]
        private Text _freeText;
        [SerializeField]
        private Text _1weekText;

        public override bool CheckPlatform()
        {
            var result = base.CheckPlatform();

            // When the check fails, both labels keep their current visibility.
            if (result)
            {
                if (RuntimeGameConfig.Instance.Configs.GetShowFreeTrialButtonAfterGdpr)
                {
                    _freeText.gameObject.SetActive(true);
                    _1weekText.gameObject.SetActive(false);
                    return result;
                }
                else
                {
                    _freeText.gameObject.SetActive(false);
                    _1weekText.gameObject.SetActive(true);
                    return result;
                }
            }

            return result;
        }
    }
}
