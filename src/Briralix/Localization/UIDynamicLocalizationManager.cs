/*
 * Holds a localization table on a single object and resolves keys against it, returning the key
 * itself when the lookup yields null or empty. Create attaches the component and sets its table
 * before forcing every UIDynamicLocalizationText at or below the object to relocalize, so those
 * texts can find the table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralix.Localization
{
    public class UIDynamicLocalizationManager : MonoBehaviour
    {
        private LocalizationModel _localization;

        public void SetLocalization(Dictionary<string, Dictionary<string, string>> localization)
        {
            _localization = new LocalizationModel()
            {
                Localization = localization,
            };
        }

        public string GetValue(string key)
        {
            var value = LocalizationManager.GetValue(_localization, key);
            if (string.IsNullOrEmpty(value))
            {
                // Falling back to the key shows it as-is wherever a translation is missing.
                value = key;
            }

            return value;
        }

        public static void Create(GameObject gameObject, Dictionary<string, Dictionary<string, string>> localization)
        {
            gameObject.AddComponent<UIDynamicLocalizationManager>().SetLocalization(localization);
            // Without the include-inactive flag, components on inactive objects are skipped and
            // keep their old text.
            var components = gameObject.GetComponentsInChildren<UIDynamicLocalizationText>();
            foreach (var component in components)
            {
                component.ForceLocalize();
            }
        }
    }
}
