/*
 * Adds a serialized Text reference and a casing option to the localization base, so subclasses can
 * pass their looked-up string through ProcessText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Localization
{
    [RequireComponent(typeof(Text))]
    public abstract class UILocalizationTextAbstract : UILocalizationAbstract
    {
        /// <summary>
        /// Assigned through serialization; RequireComponent only ensures that a Text exists, not
        /// that this field points to it.
        /// </summary>
        [SerializeField] private Text _text;

        [SerializeField] protected LettersType _type;

        protected Text Text => _text;

        protected virtual string ProcessText(string text, LettersType type)
        {
            switch (type)
            {
                case LettersType.UPPER:
                    return text.ToUpper();
                case LettersType.LOWER:
                    return text.ToLower();
                default:
                    return text;
            }
        }

        public enum LettersType
        {
            NORMAL,
            UPPER,
            LOWER,
        }
    }
}
