// Stand-in for UnityEngine.UI.Selectable / Button / Slider (Unity UI): interactable controls, the click event, the slider value.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        // Interactable itself and not inside a CanvasGroup that forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;
    }

    public class Slider : Selectable
    {
        [SerializeField] private float _minValue = 0f;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;

        // Kept between the minimum and the maximum, as in Unity.
        public float value
        {
            get { return Mathf.Clamp(_value, _minValue, _maxValue); }
            set { _value = Mathf.Clamp(value, _minValue, _maxValue); }
        }
    }
}
