using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    /// <summary>
    /// A row of a local map list: name, author, description and small preview. A click on its
    /// button raises Click; dragging it raises the drag events of DraggableViewPresenter.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class MapEntry : DraggableViewPresenter
    {
        public delegate void ClickHandler(object sender);
        public event ClickHandler Click;

        public TextViewAdapter Name;
        public TextViewAdapter Author;
        public TextViewAdapter Description;
        public TextureViewPresenter SmallImagePreview;

        protected override void Awake()
        {
            base.Awake();

            Button button = GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnClick);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Click = null;
        }

        private void OnClick()
        {
            ClickHandler handler = Click;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
