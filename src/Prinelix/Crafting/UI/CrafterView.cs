/*
 * Holds the inspector-assigned parts of the crafting menu that CrafterPresenter reads and wires
 * up: content groups, tab and category buttons, scrollbars and the slot prefab. Show and Hide
 * switch the menu panel and the ViewPresenter base behaviour behind a visibility flag, so repeated
 * calls of either have no effect. Visible tells the presenter which way a toggle should go.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinelix.UI;

namespace Prinelix.Crafting.UI
{
    public class CrafterView : ViewPresenter
    {
        /// <summary>
        /// Starts false, so Hide does nothing until Show has run.
        /// </summary>
        bool _visible;

        [SerializeField]
        GameObject _craftingMenuPanel;

        public Scrollbar CraftingCombinationScrollbar;
        public Scrollbar BuildingCombinationScrollbar;

        public GameObject CombinationSlotPrefab;
        public GameObject CombinationSlotContainer;
        public GameObject CraftingGroupGameObject;
        public GameObject BuildingGroupGameObject;
        public GameObject RaftGroupGameObject;
        public GameObject FarmingGroupGameObject;
        public GameObject MedicalGroupGameObject;

        public CanvasGroup BuildingCombinationsGroup;
        public CanvasGroup FarmingCombinationsGroup;

        public ButtonViewPresenter CraftingTabButton;
        public ButtonViewPresenter BuildingTabButton;
        public ButtonViewPresenter RaftTabButton;
        public ButtonViewPresenter FarmingTabButton;
        public ButtonViewPresenter MedicalTabButton;
        public ButtonViewPresenter NavigateLeftButton;
        public ButtonViewPresenter NavigateRightButton;

        public TextButtonViewPresenter CloseButton;

        /// <summary>
        /// Each category button is a slot whose Category selects the building combination list the
        /// presenter opens.
        /// </summary>
        public CombinationUISlot FoundationCategoryButton;
        public CombinationUISlot FloorCategoryButton;
        public CombinationUISlot WedgeFoundationCategoryButton;
        public CombinationUISlot WedgeFloorCategoryButton;
        public CombinationUISlot WallCategoryButton;
        public CombinationUISlot WindowsCategoryButton;
        public CombinationUISlot ArchesCategoryButton;
        public CombinationUISlot DoorCategoryButton;
        public CombinationUISlot StepCategoryButton;
        public CombinationUISlot RaftBasesCategoryButton;
        public CombinationUISlot RaftFloorsCategoryButton;
        public CombinationUISlot RaftPropulsionCategoryButton;
        public CombinationUISlot FarmingPlotCategoryButton;


        public bool Visible
        {
            get { return _visible; }
        }

        public override void Show()
        {
            // The guard makes base.Show run once per change from hidden to shown. The flag is set
            // only after the panel and the base view are shown.
            if (!_visible)
            {
                _craftingMenuPanel.SetActive(true);
                base.Show();
                _visible = true;
            }
        }

        public override void Hide()
        {
            if (_visible)
            {
                _craftingMenuPanel.SetActive(false);
                base.Hide();
                _visible = false;
            }
        }
    }
}
