/*
 * Represents one inventory slot in the UI. It relays its own button clicks, both arrow clicks, and
 * pointer enter and exit as events that pass the slot itself, so one presenter handler can serve
 * every slot. It holds the list of objects the presenter loads and the index the presenter moves
 * through that list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using Prinelix;
using Prinelix.UI;

namespace Prinelix.Crafting.UI
{
    public class InventorySlotView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public TextViewAdapter QuantityLabel;
        public ButtonViewPresenter Button;
        public ButtonViewPresenter NavigateLeftButton;
        public ButtonViewPresenter NavigateRightButton;
        public ImageViewAdapter Icon;
        public SliderViewAdapter HealthBar;
        List<IPickupable> _objects;
        
        /// <summary>
        /// Null until LoadObjects runs. After that it is the very list that was passed in, so any
        /// change to that list shows here.
        /// </summary>
        public IList<IPickupable> Objects { get { return _objects; } }
        public int SelectedIndex { get; set; }

        public event InventorySlotEventHandler Click;
        public event InventorySlotEventHandler NavigateLeft;
        public event InventorySlotEventHandler NavigateRight;
        public event InventorySlotEventHandler HoverEnter;
        public event InventorySlotEventHandler HoverExit;

        void Awake()
        {
            Button.Click += Button_Click;
            NavigateLeftButton.Click += NavigateLeft_Click;
            NavigateRightButton.Click += NavigateRight_Click;
        }

        /// <summary>
        /// Unsubscribing mirrors the Awake subscriptions, so the buttons keep no handlers for a
        /// destroyed slot.
        /// </summary>
        void OnDestroy()
        {
            Button.Click -= Button_Click;
            NavigateLeftButton.Click -= NavigateLeft_Click;
            NavigateRightButton.Click -= NavigateRight_Click;
        }
        
        public void LoadObjects(List<IPickupable> objects)
        {
            _objects = objects;
        }

        void Button_Click()
        {
            Click?.Invoke(this);
        }

        void NavigateLeft_Click()
        {
            NavigateLeft?.Invoke(this);
        }

        void NavigateRight_Click()
        {
            NavigateRight?.Invoke(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            HoverEnter?.Invoke(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HoverExit?.Invoke(this);
        }
    }
}
