/*
 * Holds the crafting dialogue's widgets and prefabs, and toggles its panel, calling the base Show
 * or Hide only when the panel's active state actually changes.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Crafting.UI
{
    public class CrafterDialogueView : ViewPresenter
    {
        [SerializeField]
        private GameObject _craftingDialoguePanel;

        public GameObject CombinationPrefab;
        public GameObject CombinationMaterialPrefab;
        public GameObject CombinationMaterialsContainer;
        public TextViewAdapter CombinationTitle;
        public TextViewAdapter CombinationDescription;
        public ImageViewAdapter CombinationPreview;
        public ScrollRect ScrollView;
        public TextButtonViewPresenter CraftButton;
        public TextButtonViewPresenter CancelButton;

        public override void Show()
        {
            // Repeated Show calls do nothing while the panel is already active; Hide below works
            // the same way.
            if (!_craftingDialoguePanel.activeSelf)
            {
                _craftingDialoguePanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_craftingDialoguePanel.activeSelf)
            {
                _craftingDialoguePanel.SetActive(false);
                base.Hide();
            }
        }
    }
}
