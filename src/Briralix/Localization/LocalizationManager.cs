/*
 * Static helpers that look up localized strings and mirror layout values when the current
 * language's item has InverseAnchor set. String lookup falls back in layers: the current
 * localization model, then the default model, and inside each model the current language, then the
 * default language, and finally the key itself. The mirror helpers flip left and right on text
 * anchors, normalized rect anchors, anchored positions and scale x.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Briralix.Localization
{
    public class LocalizationManager
    {
        /// <summary>
        /// Only left and right anchors swap; centered ones fall through unchanged, e.g. UpperLeft
        /// becomes UpperRight but MiddleCenter stays.
        /// </summary>
        public static TextAnchor GetTextAnchor(TextAnchor anchor)
        {
            if (ILocalizationWrapper.GetLocalizationItem(ILocalizationWrapper.GetLocalizationKey()).InverseAnchor)
            {
                switch (anchor)
                {
                    case TextAnchor.MiddleLeft: return TextAnchor.MiddleRight;
                    case TextAnchor.LowerLeft: return TextAnchor.LowerRight;
                    case TextAnchor.UpperLeft: return TextAnchor.UpperRight;
                    case TextAnchor.MiddleRight: return TextAnchor.MiddleLeft;
                    case TextAnchor.LowerRight: return TextAnchor.LowerLeft;
                    case TextAnchor.UpperRight: return TextAnchor.UpperLeft;
                }
            }

            return anchor;
        }

        public static Vector2 GetRectAnchor(Vector2 anchor)
        {
            if (ILocalizationWrapper.GetLocalizationItem(ILocalizationWrapper.GetLocalizationKey()).InverseAnchor)
            {
                // Normalized x mirrors about the center: an anchor x of 0.2 becomes 0.8, while 0.5
                // is unchanged.
                anchor = new Vector2(1 - anchor.x, anchor.y);
            }

            return anchor;
        }

        public static Vector2 GetRectAnchoredPosition(Vector2 position)
        {
            if (ILocalizationWrapper.GetLocalizationItem(ILocalizationWrapper.GetLocalizationKey()).InverseAnchor)
            {
                // Anchored x is negated, so a position of (30, 10) becomes (-30, 10).
                position = new Vector2(-position.x, position.y);
            }

            return position;
        }

        public static Vector2 GetRectScale(Vector2 scale)
        {
            if (ILocalizationWrapper.GetLocalizationItem(ILocalizationWrapper.GetLocalizationKey()).InverseAnchor)
            {
                // A negative x scale flips the element horizontally, e.g. (1, 1) becomes (-1, 1).
                scale = new Vector2(-scale.x, scale.y);
            }

            return scale;
        }

        public static string GetKey(LocalizationKey key)
        {
            return key.ToString();
        }

        public static string GetValue(LocalizationKey key)
        {
            return GetValue(GetKey(key));
        }

        /// <summary>
        /// Null and empty results both trigger the next fallback, so an entry set to an empty
        /// string is treated as missing and the key itself is shown.
        /// </summary>
        public static string GetValue(string key)
        {
            var value = GetValue(ILocalizationWrapper.GetLocalization(), key);
            if (string.IsNullOrEmpty(value))
            {
                value = GetValue(ILocalizationWrapper.GetDefaultLocalization(), key);
            }

            if (string.IsNullOrEmpty(value))
            {
                value = key;
            }

            return value;
        }

        public static string GetValue(LocalizationModel localizationModel, string key)
        {
            var result = string.Empty;
            if (localizationModel != null)
            {
                var language = ILocalizationWrapper.GetLocalizationKey();
                var dict = localizationModel.GetLocalization(language);
                if (dict != null && dict.ContainsKey(key))
                {
                    result = GetValue(dict, key);
                }

                // An empty result from the current language, like a missing one, falls back to the
                // default language within the same model.
                if (string.IsNullOrEmpty(result))
                {
                    dict = localizationModel.GetLocalization(ILocalizationWrapper.GetDefaultLocalizationKey());
                    if (dict != null && dict.ContainsKey(key))
                    {
                        result = GetValue(dict, key);
                    }
                }
            }

            return result;
        }

        private static string GetValue(Dictionary<string, string> dict, string key)
        {
            if (!dict.TryGetValue(key, out var result))
            {
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Instance method that picks the current language's entry from a per-language dictionary,
        /// then the default language's; the result is null when neither key exists.
        /// </summary>
        public string GetValue(Dictionary<string, string> dict)
        {
            if (dict == null)
            {
                return string.Empty;
            }

            dict.TryGetValue(ILocalizationWrapper.GetLocalizationKey(), out var result);

            if (string.IsNullOrEmpty(result))
            {
                dict.TryGetValue(ILocalizationWrapper.GetDefaultLocalizationKey(), out result);
            }

            return result;
        }

        public static string ProcessResult(string value)
        {
            return ILocalizationWrapper.ReplaceRemoteConfigValues(value);
        }
    }
}
