// Stand-in for Unity's EventSystems types (the engine is not here).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        // host: sets where the pointer is and how far it moved
        public Vector2 delta { get; set; }
        public Vector2 position { get; set; }
    }

    public enum EventTriggerType { Drag }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// Unlike Unity's EventTrigger, which also handles pointer enter, exit, down, up, click and
    /// other events, this stub implements only IDragHandler, so only Drag entries are ever invoked.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; } = new List<Entry>();

        // host: a drag reaches the Drag entries like any IDragHandler
        public void OnDrag(PointerEventData eventData)
        {
            foreach (Entry entry in triggers)
                if (entry.eventID == EventTriggerType.Drag)
                    entry.callback.Invoke(eventData);
        }
    }
}
