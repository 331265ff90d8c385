/*
 * Turns the required Draggable's three UnityEvents into C# events that pass this presenter as the
 * sender. View code can then react to drags without touching the EventSystem. Awake wires this
 * bridge and OnDestroy drops the subscribers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Draggable))]
    public class DraggableViewPresenter : ViewPresenter
    {
        private Draggable _draggable;

        public delegate void DragHandler(object sender, PointerEventData pointerEventData);
        public event DragHandler BeginDrag;
        public event DragHandler Drag;
        public event DragHandler EndDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
            DragHandler handler = BeginDrag;
            if (handler != null)
            {
                // The sender is this presenter, not the Draggable underneath it.
                handler(this, eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            DragHandler handler = Drag;
            if (handler != null)
            {
                handler(this, eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            DragHandler handler = EndDrag;
            if (handler != null)
            {
                handler(this, eventData);
            }
        }

        /// <summary>
        /// Each Draggable event is cleared of its runtime listeners before this presenter's handler
        /// is added. Each drag step then arrives here exactly once, and any other runtime listeners
        /// on the Draggable are removed as well.
        /// </summary>
        protected virtual void Awake()
        {
            _draggable = GetComponent<Draggable>();
            _draggable.onBeginDrag.RemoveAllListeners();
            _draggable.onBeginDrag.AddListener(OnBeginDrag);
            _draggable.onDrag.RemoveAllListeners();
            _draggable.onDrag.AddListener(OnDrag);
            _draggable.onEndDrag.RemoveAllListeners();
            _draggable.onEndDrag.AddListener(OnEndDrag);
        }

        protected virtual void OnDestroy()
        {
            BeginDrag = null;
            Drag = null;
            EndDrag = null;
        }
    }
}
