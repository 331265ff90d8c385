/*
 * Shows and hides the inventory tooltip panel behind a visibility flag. It also exposes the
 * labels, image, sprites and colour map that InventoryPresenter fills before calling Show.
 */
using UnityEngine;
using FullInspector;
using Prinelix.UI;
using System.Collections.Generic;

namespace Prinelix.Crafting.UI
{
    public class InventoryTooltipView : BaseBehavior
    {
        bool _visible;

        [SerializeField]
        GameObject _tooltipPanelGameObject;

        public TextViewAdapter NameLabel;
        public TextViewAdapter DescriptionLabel;
        public TextViewAdapter PropertiesLabel;
        public TextViewAdapter ClassificationLabel;
        public ImageViewAdapter ClassificationImage;
        public Sprite ToolClassificationSprite;
        public Sprite FoodClassificationSprite;
        public Sprite AwesomeClassificationSprite;
        public Sprite MedicalClassificationSprite;
        /// <summary>
        /// Keyed by classification; InventoryPresenter reads it to tint each tooltip.
        /// </summary>
        public Dictionary<InteractiveObjectClassification, Color> ClassificationColors;

        public event EmptyEventHandler ViewShow;

        public bool Visible
        {
            get { return _visible; }
        }

        public void Show()
        {
            if (!_visible)
            {
                _tooltipPanelGameObject.SetActive(true);
                _visible = true;
            }

            // ViewShow is raised on every Show call, even when the panel was already visible. Hide
            // raises nothing.
            if (ViewShow != null)
            {
                ViewShow();
            }
        }

        public void Hide()
        {
            if (_visible)
            {
                _tooltipPanelGameObject.SetActive(false);
                _visible = false;
            }
        }
        
    }
}
