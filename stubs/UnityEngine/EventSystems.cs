// Stand-in for Unity's event system (UnityEngine.EventSystems): Unity cannot run here, so events
// reach handlers only when a script or the host executes them.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (handler, eventData) => handler.OnPointerClick((PointerEventData)eventData); }
        }

        // Sends the event to every handler of type T on the target that is active and enabled.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            var handlers = target.components.Where(c => c is T && (!(c is Behaviour b) || (b.enabled && target.activeInHierarchy))).ToArray();
            foreach (Component handler in handlers)
            {
                functor((T)(object)handler, eventData);
            }
            return handlers.Length > 0;
        }
    }
}
