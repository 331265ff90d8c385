/*
 * Re-raises a click from the attached ButtonViewPresenter as its own Click event, passing itself
 * so one shared handler can tell which of several buttons fired.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Prinelix.UI;
using Prinelix.Utilities.UGUI;

namespace Prinelix.Crafting.UI
{
    public class CombinationButton : MonoBehaviour
    {

        public TextViewAdapter Name;
        public ButtonViewPresenter Button;
        public GameObject MaterialContainer;
        private Color _color;

        public event Action<CombinationButton> Click;
        protected virtual void OnClick()
        {
            // Copied to a local so a handler removed between the check and the call cannot cause a
            // null invocation.
            Action<CombinationButton> handler = Click;
            if (handler != null) handler(this);
        }
        
        void Start()
        {
            Button.Click += OnClick;
        }
    }
}
