/*
 * A clickable crafting-category slot that exposes its label, preview image and button, and passes
 * its button's click on as its own Click event carrying itself.
 */
using UnityEngine;
using Prinelix.UI;
using System;

namespace Prinelix.Crafting.UI
{
    public class CombinationUISlot : MonoBehaviour
    {
        public event Action<CombinationUISlot> Click;

        [SerializeField]
        private Category _category;
        [SerializeField]
        private TextViewAdapter _nameLabel;
        [SerializeField]
        private ImageViewAdapter _previewImage;
        [SerializeField]
        private ButtonViewPresenter _button;

        public Category Category
        {
            get { return _category; }
        }

        public TextViewAdapter NameLabel
        {
            get { return _nameLabel; }
        }

        public ImageViewAdapter PreviewImage
        {
            get { return _previewImage; }
        }

        public ButtonViewPresenter Button
        {
            get { return _button; }
        }

        /// <summary>
        /// Passes the slot itself, so one handler can serve many slots.
        /// </summary>
        protected virtual void OnClick()
        {
            Action<CombinationUISlot> handler = Click;
            if (handler != null)
            {
                handler(this);
            }
        }

        private void Start()
        {
            Button.Click += OnClick;
        }
    }
}
