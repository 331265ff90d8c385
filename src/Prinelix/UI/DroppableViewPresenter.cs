/*
 * Bridges the required Droppable's onDrop into a C# Drop event that passes this presenter as the
 * sender. Awake wires it, replacing other runtime onDrop listeners, and OnDestroy clears the
 * subscribers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Droppable))]
    public class DroppableViewPresenter : ViewPresenter
    {
        private Droppable _droppable;

        public delegate void DropHandler(object sender, PointerEventData pointerEventData);
        public event DropHandler Drop;

        public void OnDrop(PointerEventData eventData)
        {
            DropHandler handler = Drop;
            if (handler != null)
            {
                handler(this, eventData);
            }
        }

        private void Awake()
        {
            _droppable = GetComponent<Droppable>();
            _droppable.onDrop.RemoveAllListeners();
            _droppable.onDrop.AddListener(OnDrop);
        }

        private void OnDestroy()
        {
            Drop = null;
        }
    }
}
