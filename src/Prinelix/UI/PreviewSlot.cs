/*
 * Forwards the required Button's onClick to the Click event, with the slot as sender, and holds
 * the preview's image adapter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    /// <summary>
    /// A selectable preview picture in the map save dialog; a click on its button raises Click.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class PreviewSlot : ViewPresenter
    {
        public delegate void ClickHandler(object sender, PointerEventData pointerEventData);
        public event ClickHandler Click;

        public ImageViewAdapter PreviewImage;

        private void Awake()
        {
            Button button = GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            // Button.onClick carries no pointer data, so handlers always receive null as the event
            // data.
            button.onClick.AddListener(() => OnClick(null));
        }

        private void OnDestroy()
        {
            // Dropping all subscribers releases the references the slot held to them.
            Click = null;
        }

        private void OnClick(PointerEventData eventData)
        {
            ClickHandler handler = Click;
            if (handler != null)
            {
                handler(this, eventData);
            }
        }
    }
}
