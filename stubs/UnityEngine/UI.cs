// Stand-in for Unity's UI components (UnityEngine.UI) and events (UnityEngine.Events): Unity
// cannot run here, so nothing is drawn; they keep their state, and a click runs the listeners.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // A copy for a cloned object: listeners on objects of the clone move to the clone's objects.
        internal abstract UnityEventBase Copy(Func<object, object> remap);

        internal static T Repoint<T>(T listener, Func<object, object> remap) where T : Delegate
        {
            object target = remap(listener.Target);
            return ReferenceEquals(target, listener.Target) ? listener : (T)Delegate.CreateDelegate(typeof(T), target, listener.Method);
        }
    }

    public class UnityEvent : UnityEventBase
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

        internal override UnityEventBase Copy(Func<object, object> remap)
        {
            var copy = new UnityEvent();
            listeners.ForEach(l => copy.listeners.Add(Repoint(l, remap)));
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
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

        internal override UnityEventBase Copy(Func<object, object> remap)
        {
            var copy = new UnityEvent<T0>();
            listeners.ForEach(l => copy.listeners.Add(Repoint(l, remap)));
            return copy;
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

        public void OnPointerClick(PointerEventData eventData)
        {
            if (gameObject.activeInHierarchy && enabled)
            {
                onClick.Invoke();
            }
        }
    }
}
