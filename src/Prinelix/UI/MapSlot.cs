using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinelix.UI
{
    /// <summary>
    /// One tile of the 5x5 world grid: shows the tile's preview, raises Drop when a map entry is
    /// dropped on it (DroppableViewPresenter) and Click when its button is clicked.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class MapSlot : DroppableViewPresenter
    {
        public delegate void ClickHandler(object sender, PointerEventData pointerEventData);
        public event ClickHandler Click;

        public TextureViewPresenter PreviewImage;

        /// <summary>
        /// Wired in Start: the base class's Awake and OnDestroy are private, and a method of the
        /// same name here would replace them.
        /// </summary>
        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => OnClick(null));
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
