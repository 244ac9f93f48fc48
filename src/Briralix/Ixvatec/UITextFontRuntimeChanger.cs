/*
 * Swaps the attached Text's font in Awake for the one FontsManager maps to _fontId;
 * FontsManager.Initialize must already have run, or Instance is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    [RequireComponent(typeof(Text))]
    public class UITextFontRuntimeChanger : MonoBehaviour
    {
        [SerializeField] private Text _text;
        [SerializeField] private GameEnums.Fonts _fontId;

        private void Awake()
        {
            _text.font = FontsManager.Instance.GetFont(_fontId);
        }
    }
}
