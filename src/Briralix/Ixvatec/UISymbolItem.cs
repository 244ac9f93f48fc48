/*
 * Colours one symbol's swatch and names it by its 1-based index. It then listens for
 * ProgressSymbolSignal, so the button stops being interactable once that symbol's progress reaches
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Briralix.Ixvatec
{
    [RequireComponent(typeof(Image))]
    public class UISymbolItem : UIActionItem
    {
        public override void SetSymbol(LayerSymbolItem symbol, int index, int count = 1)
        {
            base.SetSymbol(symbol, index, count);

            name = "Symbol " + (index + 1);
            GetComponent<Image>().color = symbol.Color;
            _signalBus.Subscribe<ProgressSymbolSignal>(OnProgressSymbol);
        }

        private void OnProgressSymbol(ProgressSymbolSignal signal)
        {
            // Compared by reference, so only the item holding that exact symbol object reacts.
            if (ReferenceEquals(signal.SymbolItem, _symbol))
            {
                GetComponent<Button>().interactable = signal.Progress < 1f;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_signalBus != null && _symbol != null)
            {
                _signalBus.TryUnsubscribe<ProgressSymbolSignal>(OnProgressSymbol);
            }
        }
    }
}
