/*
 * Relays the EventSystem's begin-drag, drag and end-drag callbacks for this object into three
 * UnityEvents that other components subscribe to. A Selectable is required on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Selectable))]
    public class Draggable : MonoBehaviour,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        /// <summary>
        /// The events are created inline, so Invoke always has an event to call even when no
        /// listener is attached.
        /// </summary>
        public PointerEvent onBeginDrag = new PointerEvent();
        public PointerEvent onDrag = new PointerEvent();
        public PointerEvent onEndDrag = new PointerEvent();

        public void OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            onDrag.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDrag.Invoke(eventData);
        }
    }
}
