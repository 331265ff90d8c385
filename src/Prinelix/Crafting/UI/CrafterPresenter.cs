/*
 * Drives the crafting menu. A key polled each frame opens or closes it. Opening freezes the
 * camera, movement, game input and the other menus through EventManager events, and closing lifts
 * those freezes. Awake wires the view's tab and building-category buttons and the dialogue
 * presenter. Start builds the crafting slots and groups the building combinations by category, so
 * both lookups stay empty until Start has run. Tab handlers set the crafter's state and show one
 * content group, and slot clicks pass combinations to the dialogue presenter, which may call
 * CraftCombination back.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.UI;
using Prinelix.Events;
using Smooth.Slinq;
using Prinelix.Crafting.Models;
using Prinelix.Crafting.UI;

namespace Prinelix.Crafting.UI
{
    public class CrafterPresenter : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance used only by the static Close. Instance finds it lazily with
        /// FindObjectOfType. Unity's bool conversion treats a destroyed object as false, so a
        /// destroyed cache triggers a fresh lookup, and the result stays null when no presenter
        /// exists.
        /// </summary>
        static private CrafterPresenter _Instance;
        static private CrafterPresenter Instance
        {
            get
            {
                if (!_Instance)
                {
                    _Instance = GameObject.FindObjectOfType<CrafterPresenter>();
                }

                return _Instance;
            }
        }
        
        /// <summary>
        /// Building combinations keyed by category, filled once in Start. A category with no
        /// combination has no key at all.
        /// </summary>
        public IDictionary<Category, List<ConstructionCombination>> BuildingCategories { get { return _buildingCategories; } }


        CrafterView _view;
        CrafterDialoguePresenter _crafterDialoguePresenter;

        Crafter _crafter;
        Holder _holder;
        /// <summary>
        /// Maps each instantiated crafting slot back to the combination it shows, so a slot click
        /// can find its combination.
        /// </summary>
        Dictionary<CombinationUISlot, ConstructionCombination> _craftingSlots = new Dictionary<CombinationUISlot, ConstructionCombination>();
        Dictionary<Category, List<ConstructionCombination>> _buildingCategories = new Dictionary<Category, List<ConstructionCombination>>();
        /// <summary>
        /// Set false by a FreezeCraftingMenuEvent with Freeze true, which the inventory menu raises
        /// while open. While false, Update ignores the crafting key.
        /// </summary>
        bool _poll = true;

        void Awake()
        {
            _crafter = GameObject.FindObjectOfType<Crafter>();
            _holder = GameObject.FindObjectOfType<Holder>();
            _view = GetComponent<CrafterView>();

            // All thirteen category buttons share one handler, which uses the clicked slot's
            // Category to pick the list. A button's Category must therefore match the Category of
            // the combinations it should open.
            _view.FoundationCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.FloorCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.WedgeFoundationCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.WedgeFloorCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.WallCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.WindowsCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.ArchesCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.DoorCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.StepCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.RaftBasesCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.RaftFloorsCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.RaftPropulsionCategoryButton.Click += BuildingCombinationSlot_Click;
            _view.FarmingPlotCategoryButton.Click += BuildingCombinationSlot_Click;

            _view.CraftingTabButton.Click += CraftingTab_Click;
            _view.BuildingTabButton.Click += BuildingTab_Click;
            _view.RaftTabButton.Click += RaftTab_Click;
            _view.FarmingTabButton.Click += FarmingTab_Click;
            _view.MedicalTabButton.Click += MedicalTab_Click;

            _view.CloseButton.Click += CloseButton_Click;

            _crafterDialoguePresenter = GameObject.FindObjectOfType<CrafterDialoguePresenter>();
            _crafterDialoguePresenter.Initialize(this, _crafter);

            // Hiding the menu view also hides the dialogue, so a closed menu leaves no dialogue
            // open.
            _view.ViewHide += _crafterDialoguePresenter.Hide;

            // Show crafting combinations by default
            CraftingTab_Click();
        }

        void Start()
        {
            // The combinations are built here, after Awake, so the default CraftingTab_Click in
            // Awake runs while both lookups are still empty.
            InitializeCraftingCombinations();
            InitializeBuildingCombinations();

            EventManager.AddListener<FreezeCraftingMenuEvent>(EventManager_FreezeCraftingMenuEvent);

            // Hide raises the unfreeze events only while the view reports visible, so on a hidden
            // view this sends nothing.
            Hide();
        }

        void OnDestroy()
        {
            EventManager.RemoveListener<FreezeCraftingMenuEvent>(EventManager_FreezeCraftingMenuEvent);
        }

        void EventManager_FreezeCraftingMenuEvent(FreezeCraftingMenuEvent e)
        {
            _poll = !e.Freeze;
        }

        void Update()
        {
            if (!_poll) { return; }

            // One press opens a hidden menu or closes a visible one.
            if (CInput.GetKeyDown("Crafting"))
            {
                Toggle();
            }
        }

        void Toggle()
        {
            if (_view.Visible)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void Show()
        {
            // The crafter's materials and combinations are refreshed before the view appears. Hide
            // raises the same set of freeze events with false, so the two lists must stay in step.
            _crafter.GetCraftingMaterials();
            _crafter.GetCraftingCombinations();
            _crafter.EnableProjector(true);
            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            EventManager.RaiseEvent(new FreezeCameraEvent(true));
            EventManager.RaiseEvent(new FreezeMovementEvent(true));
            EventManager.RaiseEvent(new FreezeWatchMenuEvent(true));
            EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));
            EventManager.RaiseEvent(new FreezeGameInputEvent(true));

            // Both combination scrollbars go back to 1.0, one end of their 0 to 1 range, every
            // time the menu opens.
            ResetScrollbars();

            _view.Show();
        }

        public void Hide()
        {

            // The visibility check keeps a repeated Hide from raising the unfreeze events twice.
            // The close button, Close, CraftCombination and the key toggle all reach this method.
            if (_view.Visible)
            {
                _crafter.EnableProjector(false);
                EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
                EventManager.RaiseEvent(new FreezeCameraEvent(false));
                EventManager.RaiseEvent(new FreezeMovementEvent(false));
                EventManager.RaiseEvent(new FreezeWatchMenuEvent(false));
                EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));
                EventManager.RaiseEvent(new FreezeGameInputEvent(false));
                _view.Hide();
            }
        }

        /// <summary>
        /// Static entry point for other code. It does nothing when no presenter exists in the
        /// scene.
        /// </summary>
        static public void Close()
        {
            if (Instance)
            {
                Instance.Hide();
            }
        }
        

        public void CraftCombination(ConstructionCombination combination)
        {
            // Hiding first turns the projector off and lifts the freezes before the crafter
            // constructs the chosen combination.
            Hide();
            _crafter.Construct(combination);
        }

        void CloseButton_Click()
        {
            Hide();
        }

        void CraftingCombinationSlot_Click(CombinationUISlot slot)
        {
            // The lookup cannot miss for slots made by CreateCombinationSlot, because
            // InitializeCraftingCombinations adds each new slot to _craftingSlots. A single
            // crafting combination is sent with Category.NONE.
            ConstructionCombination combination = _craftingSlots[slot];
            _crafterDialoguePresenter.SetCombinations(new List<ConstructionCombination> { combination }, Category.NONE);
            _crafterDialoguePresenter.Show();
        }

        void BuildingCombinationSlot_Click(CombinationUISlot slot)
        {
            // Category buttons whose category has no building combination do nothing.
            if (_buildingCategories.ContainsKey(slot.Category))
            {
                _crafterDialoguePresenter.SetCombinations(_buildingCategories[slot.Category], slot.Category);
                _crafterDialoguePresenter.Show();
            }
        }

        public void CraftingTab_Click()
        {
            _crafter.State = CrafterState.CRAFTING;
            _crafter.GetCraftingCombinations();

            _view.CraftingGroupGameObject.SetActive(true);
            _view.BuildingGroupGameObject.SetActive(false);
            _view.RaftGroupGameObject.SetActive(false);
            _view.FarmingGroupGameObject.SetActive(false);
            _view.MedicalGroupGameObject.SetActive(false);
        }

        public void BuildingTab_Click()
        {
            _crafter.State = CrafterState.BUILDING;
            _crafter.GetCraftingCombinations();

            // Building combinations are interactable and fully opaque only while the holder's
            // current object is a ConstructionObject_HAMMER. Otherwise they are dimmed to alpha
            // 0.5 and ignore input. The check runs only when this tab is clicked.
            bool holdingHammer = _holder.CurrentObject is ConstructionObject_HAMMER;

            _view.BuildingGroupGameObject.SetActive(true);
            _view.BuildingCombinationsGroup.interactable = holdingHammer;
            _view.BuildingCombinationsGroup.alpha = (holdingHammer) ? 1f : 0.5f;

            _view.RaftGroupGameObject.SetActive(false);
            _view.CraftingGroupGameObject.SetActive(false);
            _view.FarmingGroupGameObject.SetActive(false);
            _view.MedicalGroupGameObject.SetActive(false);
        }

        public void RaftTab_Click()
        {
            // The raft tab uses the same BUILDING state as the building tab, but its group is not
            // gated on the held object.
            _crafter.State = CrafterState.BUILDING;
            _crafter.GetCraftingCombinations();

            _view.RaftGroupGameObject.SetActive(true);
            _view.BuildingGroupGameObject.SetActive(false);
            _view.CraftingGroupGameObject.SetActive(false);
            _view.FarmingGroupGameObject.SetActive(false);
            _view.MedicalGroupGameObject.SetActive(false);
        }

        public void FarmingTab_Click()
        {
            _crafter.State = CrafterState.FARMING;
            _crafter.GetCraftingCombinations();

            // Here the gate is a held Constructable_HOE. Without it, the farming combinations are
            // dimmed to alpha 0.5 and are not interactable.
            bool holdingHammer = _holder.CurrentObject is Constructable_HOE;

            _view.FarmingGroupGameObject.SetActive(true);
            _view.FarmingCombinationsGroup.interactable = holdingHammer;
            _view.FarmingCombinationsGroup.alpha = (holdingHammer) ? 1f : 0.5f;
            _view.FarmingGroupGameObject.SetActive(true);
            _view.BuildingGroupGameObject.SetActive(false);
            _view.RaftGroupGameObject.SetActive(false);
            _view.CraftingGroupGameObject.SetActive(false);
            _view.MedicalGroupGameObject.SetActive(false);
        }

        public void MedicalTab_Click()
        {
            // The crafter's state stays as the previous tab set it; only the visible group
            // changes.
            _view.MedicalGroupGameObject.SetActive(true);
            _view.BuildingGroupGameObject.SetActive(false);
            _view.RaftGroupGameObject.SetActive(false);
            _view.CraftingGroupGameObject.SetActive(false);
            _view.FarmingGroupGameObject.SetActive(false);
        }

        void InitializeCraftingCombinations()
        {
            // Each crafting combination gets its own new slot, so the Add never meets a duplicate
            // key.
            CraftingCombinations.CraftingCombos.Slinq()
                .ForEach(combo =>
                {
                    CombinationUISlot slot = CreateCombinationSlot(combo);
                    _craftingSlots.Add(slot, combo);
                });
        }

        void InitializeBuildingCombinations()
        {
            // GroupBy yields one group per distinct Category, so each key is added once. Each
            // group's values become the List that the dialogue presenter receives.
            CraftingCombinations.BuildingCombinations.Slinq()
                .GroupBy(combo => combo.Category)
                .ForEach(combo =>
                {
                    _buildingCategories.Add(combo.key, combo.values.ToList());
                });
        }

        CombinationUISlot CreateCombinationSlot(ConstructionCombination combination)
        {
            GameObject go = GameObject.Instantiate(_view.CombinationSlotPrefab);
            CombinationUISlot slot = go.GetComponent<CombinationUISlot>();
            // Passing false keeps the prefab's local layout values rather than its world position
            // when it moves under the container.
            slot.transform.SetParent(_view.CombinationSlotContainer.transform, false);
            slot.NameLabel.Text = combination.Name;
            slot.PreviewImage.Sprite = combination.Sprite;
            // Clicks go to CraftingCombinationSlot_Click. That handler relies on the caller adding
            // this slot to _craftingSlots.
            slot.Click += CraftingCombinationSlot_Click;

            return slot;
        }

        void ResetScrollbars()
        {
            _view.CraftingCombinationScrollbar.value = 1.0f;
            _view.BuildingCombinationScrollbar.value = 1.0f;
        }
    }
}
