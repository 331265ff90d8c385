/*
 * Defines the UnityEvent type that carries pointer data, and a component that forwards the
 * EventSystem's drop callback on this object into onDrop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Prinelix.UI
{
    public class PointerEvent : UnityEvent<PointerEventData> { }

    public class Droppable : MonoBehaviour,
        IDropHandler
    {
        public PointerEvent onDrop = new PointerEvent();

        public void OnDrop(PointerEventData eventData)
        {
            onDrop.Invoke(eventData);
        }
    }
}
