/*
 * Shows and hides an inventory panel GameObject and keeps its visibility in a flag that Awake
 * seeds from the panel's active state. Show and Hide act only when the state actually changes, so
 * ViewHide fires once for each real hide and never for a redundant Hide call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting.UI
{ 
    public class InventoryView : MonoBehaviour
    {
        [SerializeField] private GameObject _inventoryPanelGameObject;
        public AudioClip OpenAudioClip;
        public List<InventorySlotView> InventorySlotViews;
        private bool _visible;
        public bool Visible { get { return _visible; } }

        public event EmptyEventHandler ViewHide;
        protected virtual void OnViewHide()
        {
            if (ViewHide != null)
                ViewHide();
        }

        void Awake() {
            // A panel left inactive in the scene therefore starts out hidden.
            _visible = _inventoryPanelGameObject.activeSelf;
        }

        public void Show() {
            if (!_visible)
            {
                _inventoryPanelGameObject.SetActive(true);
                _visible = true;
            }            
        }

        public void Hide() {
            if (_visible)
            {
                _inventoryPanelGameObject.SetActive(false);
                _visible = false;
                // Raised after the panel is deactivated and the flag is cleared, so handlers
                // already see Visible as false.
                OnViewHide();
            }
        }
    }
}
