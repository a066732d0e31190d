// Stand-in for the game engine's UI controls and events (UnityEngine.UI, UnityEngine.Events): they hold
// their values and fire their events; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public class InputField : Selectable
    {
        private string value = string.Empty;

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

        public string text
        {
            get { return value; }
            set
            {
                var changed = this.value != (value ?? string.Empty);
                this.value = value ?? string.Empty;
                if (changed) onValueChanged.Invoke(this.value);
            }
        }
    }

    public class Toggle : Selectable
    {
        private bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                var changed = on != value;
                on = value;
                if (changed) onValueChanged.Invoke(on);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>
        /// Only stores the number; Unity computes it from, and moves, the scrolled content.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Only stores the number; Unity clamps it to the slider's range and raises onValueChanged.
        /// </summary>
        public float value { get; set; }
    }

    public class Dropdown : Selectable
    {
        /// <summary>
        /// Only stores the index; Unity clamps it to the options and raises onValueChanged.
        /// </summary>
        public int value { get; set; }
    }
}

namespace UnityEngine
{
    public class Animation : Behaviour { }
}
