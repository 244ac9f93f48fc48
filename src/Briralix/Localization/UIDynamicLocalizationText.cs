/*
 * Localizes a Text by key, preferring the nearest UIDynamicLocalizationManager among its parents
 * and otherwise the static LocalizationManager, then applies letter casing and optionally mirrors
 * alignment.
 */
using UnityEngine;

namespace Briralix.Localization
{
    public class UIDynamicLocalizationText : UILocalizationTextAbstract
    {
        [SerializeField] protected string _key;

        [SerializeField] protected bool _alignment = true;

        private UIDynamicLocalizationManager _dynamicLocalizationManager;

        /// <summary>
        /// Caches the lookup once a manager is found; while none is found, each access searches the
        /// parents again.
        /// </summary>
        private UIDynamicLocalizationManager dynamicLocalizationManager
        {
            get
            {
                if (_dynamicLocalizationManager == null)
                {
                    _dynamicLocalizationManager = GetComponentInParent<UIDynamicLocalizationManager>();
                }

                return _dynamicLocalizationManager;
            }
        }

        protected virtual void Awake()
        {
            // Set in Awake, so it overrides whatever value was serialized in the inspector.
            _destroyAfterTranslate = false;
        }

        protected override void Localize()
        {
            if (dynamicLocalizationManager != null)
            {
                Text.text = dynamicLocalizationManager.GetValue(_key);
            }
            else
            {
                Text.text = LocalizationManager.GetValue(_key);
            }

            Text.text = ProcessText(Text.text, _type);
            if (_alignment)
            {
                Text.alignment = LocalizationManager.GetTextAnchor(Text.alignment);
            }
        }
    }
}
