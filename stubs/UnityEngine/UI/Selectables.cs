// Stand-in for Unity's UI controls Selectable, Navigation, Button, Toggle, Slider, Scrollbar, Dropdown and InputField (engine not rebuilt): value holders; a Button runs its onClick listeners when clicked, a Toggle, Slider, Dropdown or InputField its onValueChanged listeners when its value or text changes.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler, IMoveHandler
    {
        Image targetImage;

        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; }

        public Image image
        {
            get => targetImage != null ? targetImage : GetComponent<Image>();
            set => targetImage = value;
        }

        protected bool CanPress => isActiveAndEnabled && interactable;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        // A control's value: stored, and its onValueChanged listeners told, only when it changes.
        protected static void Change<T>(ref T field, T value, UnityEvent<T> changed)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            changed.Invoke(value);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && CanPress)
                onClick.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (CanPress)
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set => Change(ref on, value, onValueChanged);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && CanPress)
                isOn = !isOn;
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (CanPress)
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        float current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => current;
            // Any float is kept and passed to listeners as given; Unity's Slider clamps value into
            // minValue..maxValue, 0..1 by default.
            set => Change(ref current, value, onValueChanged);
        }
    }

    // As Unity's, the bar holds its value within 0..1.
    public class Scrollbar : Selectable
    {
        float current;

        public float value
        {
            get => current;
            set => current = Mathf.Clamp01(value);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [System.Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        int current;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => current;
            // Kept as given, even past the last option or with no options; Unity's Dropdown clamps
            // value into the options' index range.
            set => Change(ref current, value, onValueChanged);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            Password = 7
        }

        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public ContentType contentType { get; set; }

        public string text
        {
            get => current;
            // A null is stored as null here; Unity's InputField turns null into an empty string
            // before storing it.
            set => Change(ref current, value, onValueChanged);
        }
    }
}
