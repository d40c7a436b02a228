// Stand-in for Unity's UI components (UnityEngine.UI) and events (UnityEngine.Events): Unity
// cannot run here, so nothing is drawn; they keep their state, and a click runs the listeners.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public HorizontalWrapMode horizontalOverflow { get; set; }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Slider : Behaviour
    {
        public float value { get; set; }
    }

    public class Toggle : Behaviour, IPointerClickHandler
    {
        /// <summary>
        /// Setting isOn here does not invoke onValueChanged, unlike Unity's Toggle, where the
        /// setter fires it when the value changes.
        /// </summary>
        public bool isOn { get; set; } = true;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && enabled)
            {
                isOn = !isOn;
                onValueChanged.Invoke(isOn);
            }
        }
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        /// <summary>
        /// Unlike Unity's Button, this stub ignores eventData and so reacts to any pointer button,
        /// not only the left one.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && enabled)
            {
                onClick.Invoke();
            }
        }
    }
}
