using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
    /// <summary>
    /// The looked-at side of an object: the name shown for it, the rim highlight on its renderers
    /// while it is selected (when highlighting is on in the options), and the OnSelected events.
    /// </summary>
    public class Selecting : MonoBehaviour
    {
        #region Fields

        [SerializeField] private string _displayName;

        private List<UnityEvent> _onSelected = new List<UnityEvent>();
        private Renderer[] _renderers;
        private MaterialPropertyBlock _propertyBlock;
        private bool _isSelected;

        #endregion

        #region Properties

        /// <summary>
        /// Starts as the object's own display name (or the GameObject name).
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_displayName))
                {
                    BaseObject baseObject = GetComponent<BaseObject>();
                    _displayName = baseObject ? baseObject.DisplayName : gameObject.name;
                }
                return _displayName;
            }
            set { _displayName = value; }
        }

        /// <summary>
        /// Invoked on every Select, so names that depend on state (fuel, contents) stay current
        /// while the object is looked at.
        /// </summary>
        public List<UnityEvent> OnSelected { get { return _onSelected; } }

        #endregion

        #region Methods

        public void Select()
        {
            for (int i = 0; i < _onSelected.Count; i++)
            {
                _onSelected[i].Invoke();
            }

            if (!_isSelected)
            {
                _isSelected = true;
                SetHighlight(Options.GeneralSettings.ShowHighlighting == Quality_OFF_ON.ON);
            }
        }

        public void Deselect()
        {
            if (_isSelected)
            {
                _isSelected = false;
                SetHighlight(false);
            }
        }

        private void SetHighlight(bool highlight)
        {
            if (_renderers == null)
            {
                _renderers = GetComponentsInChildren<Renderer>(true);
                _propertyBlock = new MaterialPropertyBlock();
            }

            for (int i = 0; i < _renderers.Length; i++)
            {
                if (!_renderers[i])
                    continue;

                // Read first, so values other components keep in the block (e.g. _Smoked) stay.
                _renderers[i].GetPropertyBlock(_propertyBlock);
                _propertyBlock.SetFloat("_Highlight", highlight ? 1f : 0f);
                _renderers[i].SetPropertyBlock(_propertyBlock);
            }
        }

        #endregion
    }
}
