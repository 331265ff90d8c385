/*
 * Drives the inventory menu, which a polled key toggles. Opening reloads each slot view from the
 * inventory, freezes the camera, movement, input, the watch, main and crafting menus, and plays an
 * open sound; closing lifts the same freezes. Slot views report clicks, arrow navigation and hover
 * back here. Navigation cycles a slot's selected object, hover shows a tooltip built from that
 * object, and a click selects the object in the inventory and closes the menu. Initialize must
 * supply the inventory before the menu first opens.
 */
using UnityEngine;
using System.Linq;
using Prinelix.UI;
using Prinelix.Events;

namespace Prinelix.Crafting.UI
{
    public class InventoryPresenter : MonoBehaviour
    {
        /// <summary>
        /// Cached scene instance for the static Close, found lazily. A destroyed cache tests false
        /// under Unity's bool conversion and is looked up again.
        /// </summary>
        static private InventoryPresenter _Instance;
        static private InventoryPresenter Instance
        {
            get
            {
                if (!_Instance)
                {
                    _Instance = GameObject.FindObjectOfType<InventoryPresenter>();
                }

                return _Instance;
            }
        }
        
        Inventory           _inventory;
        InventoryView       _view;
        InventoryTooltipView _tooltipView;
        bool                _poll = true;

        void Awake()
        {
            _tooltipView = GameObject.FindObjectOfType<InventoryTooltipView>();
            _view = GameObject.FindObjectOfType<InventoryView>();

            // Hiding the inventory view also hides the tooltip, so no tooltip stays visible after
            // the menu closes.
            _view.ViewHide += _tooltipView.Hide;
        }

        void Start()
        {
            // Every slot view is wired to the same handlers. Each handler receives the slot that
            // raised the event, so no per-slot state is kept here.
            for (int i = 0; i < _view.InventorySlotViews.Count; i++)
            {
                InventorySlotView slot = _view.InventorySlotViews[i];
                slot.Click += InventorySlot_Click;
                slot.NavigateLeft += InventorySlot_NavigateLeft;
                slot.NavigateRight += InventorySlot_NavigateRight;
                slot.HoverEnter += InventorySlot_HoverEnter;
                slot.HoverExit += InventorySlot_HoverExit;
                _view.InventorySlotViews[i] = slot;
            }

            EventManager.AddListener<FreezeInventoryMenuEvent>(EventManager_FreezeInventoryMenuEvent);

            // Hide only acts while the view is visible, so on a hidden view no unfreeze events go
            // out.
            Hide();
        }

        public void Initialize(Inventory inventory)
        {
            // Must be called before the first Show, because LoadObjects reads this inventory.
            _inventory = inventory;
        }

        void OnDestroy()
        {
            EventManager.RemoveListener<FreezeInventoryMenuEvent>(EventManager_FreezeInventoryMenuEvent);
        }

        void EventManager_FreezeInventoryMenuEvent(FreezeInventoryMenuEvent e)
        {
            _poll = !e.Freeze;
        }

        void Update()
        {
            if (!_poll) { return; }

            if (CInput.GetKeyDown("Inventory"))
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

        void Show()
        {
            LoadObjects();

            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            EventManager.RaiseEvent(new FreezeCameraEvent(true));
            EventManager.RaiseEvent(new FreezeMovementEvent(true));
            EventManager.RaiseEvent(new FreezeWatchMenuEvent(true));
            EventManager.RaiseEvent(new FreezeGameInputEvent(true));
            // Freezing the crafting menu stops its key polling while the inventory is open. Hide
            // sends the matching false events, so the two lists must stay in step.
            EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
            EventManager.RaiseEvent(new PlayAudioEvent(_view.OpenAudioClip));

            _view.Show();
        }

        void Hide()
        {
            if (_view.Visible)
            {
                EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
                EventManager.RaiseEvent(new FreezeCameraEvent(false));
                EventManager.RaiseEvent(new FreezeMovementEvent(false));
                EventManager.RaiseEvent(new FreezeWatchMenuEvent(false));
                EventManager.RaiseEvent(new FreezeGameInputEvent(false));
                EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
                _view.Hide();
            }
        }

        static public void Close()
        {
            if (Instance)
            {
                Instance.Hide();
            }
        }

        void LoadObjects()
        {
            // Slots are sorted first, and inventory slot i fills view slot i. The view therefore
            // needs at least as many slot views as the inventory has slots.
            _inventory.SortSlots();

            for (int i = 0; i < _inventory.SlotData.Count; i++)
            {
                InventorySlotView slot = _view.InventorySlotViews[i];
                // Every slot is reset to its first object with the label, icon, health bar and
                // arrows off. A slot that is now empty therefore shows nothing left over from the
                // last opening.
                slot.SelectedIndex = 0;
                slot.QuantityLabel.Enable(false);
                slot.Icon.Enable(false);
                slot.HealthBar.Enable(false);
                slot.NavigateLeftButton.Enable(false);
                slot.NavigateRightButton.Enable(false);
                slot.NavigateLeftButton.gameObject.SetActive(false);
                slot.NavigateRightButton.gameObject.SetActive(false);
                // The slot view stores the inventory's own list reference, not a copy.
                slot.LoadObjects(_inventory.SlotData[i].Objects);
                slot.Icon.Sprite = null;

                if (slot.Objects.Count > 0)
                {
                    IPickupable item = slot.Objects[0];
                    // The label shows position over count; for example, three objects at index 0
                    // give "1/3".
                    slot.QuantityLabel.Text = string.Format("{0}/{1}", slot.SelectedIndex + 1, slot.Objects.Count);
                    slot.QuantityLabel.Enable(true);
                    slot.Icon.Sprite = Icons.GetMediumIcon(slot.Objects[0].CType.IType);
                    // The icon stays hidden when Icons has no medium sprite for the item's type.
                    slot.Icon.Enable(slot.Icon.Sprite != null);

                    float health = item.GetHealth();

                    // A health of about zero hides the bar. Whether the bar shows is decided from
                    // the first object only.
                    if (!Mathf.Approximately(health, 0f))
                    {
                        slot.HealthBar.Enable(true);
                        slot.HealthBar.Value = health;
                    }

                    // Arrows appear only when there is more than one object to cycle through.
                    if (slot.Objects.Count > 1)
                    {
                        slot.NavigateLeftButton.gameObject.SetActive(true);
                        slot.NavigateRightButton.gameObject.SetActive(true);
                        slot.NavigateLeftButton.Enable(true);
                        slot.NavigateRightButton.Enable(true);
                    }
                }
            }
        }

        void RefreshSlot(InventorySlotView slot)
        {
            // Updates the label and bar value for the newly selected object and shows its tooltip.
            // It does not change whether the bar is enabled.
            IPickupable item = slot.Objects[slot.SelectedIndex];
            slot.QuantityLabel.Text = string.Format("{0}/{1}", slot.SelectedIndex + 1, slot.Objects.Count);
            float health = item.GetHealth();
            slot.HealthBar.Value = health;
            ShowTooltip(item);
        }

        void InventorySlot_Click(InventorySlotView slot)
        {
            // The null-conditional makes a null list compare false, so a null or empty slot
            // selects null. The menu closes in every case.
            if (slot.Objects?.Count > 0)
            {
                IPickupable item = slot.Objects[slot.SelectedIndex];
                _inventory.Select(item);
            }
            else
            {
                _inventory.Select(null);
            }

            Hide();
        }

        void InventorySlot_NavigateLeft(InventorySlotView slot)
        {
            if (slot.Objects == null || slot.Objects.Count == 0)
            {
                return;
            }

            // Wraps to the last object: with three objects, index 0 goes to -1 and then to 2.
            slot.SelectedIndex--;
            if (slot.SelectedIndex < 0)
            {
                slot.SelectedIndex = slot.Objects.Count - 1;
            }

            RefreshSlot(slot);
        }

        void InventorySlot_NavigateRight(InventorySlotView slot)
        {
            if (slot.Objects == null || slot.Objects.Count == 0)
            {
                return;
            }

            // Wraps to the first object: with three objects, index 2 goes to 3 and then to 0.
            slot.SelectedIndex++;
            if (slot.SelectedIndex > slot.Objects.Count - 1)
            {
                slot.SelectedIndex = 0;
            }

            RefreshSlot(slot);
        }

        void InventorySlot_HoverEnter(InventorySlotView slot)
        {
            if (slot.Objects == null || slot.Objects.Count == 0)
            {
                return;
            }

            IPickupable item = slot.Objects[slot.SelectedIndex];
            ShowTooltip(item);
        }

        void InventorySlot_HoverExit(InventorySlotView slot)
        {
            // Hovering an empty slot never shows a tooltip, so leaving one skips the hide as well.
            if (slot.Objects == null || slot.Objects.Count == 0)
            {
                return;
            }

            HideTooltip();
        }

        void ShowTooltip(IPickupable pickupable)
        {
            FormatTooltip(pickupable);
            _tooltipView.Show();

        }

        void HideTooltip()
        {
            _tooltipView.Hide();
        }

        void FormatTooltip(IPickupable pickupable)
        {
            // The name and description always update. For NONE, only the classification label is
            // cleared; no other tooltip field changes.
            _tooltipView.NameLabel.Text = pickupable.GetDisplayName();
            _tooltipView.DescriptionLabel.Text = pickupable.GetDescription();

            InteractiveObjectClassification classification = pickupable.GetClassification();

            if (classification == InteractiveObjectClassification.NONE)
            {
                _tooltipView.ClassificationLabel.Text = string.Empty;
            }
            else
            {
                Color color = Color.white;
                // The classification's colour comes from the view's ClassificationColors map and
                // tints the label, the image and the properties text.
                _tooltipView.ClassificationColors.TryGetValue(classification, out color);
                _tooltipView.ClassificationLabel.Text = classification.ToString();
                _tooltipView.ClassificationLabel.Color = color;
                _tooltipView.ClassificationImage.Color = color;
                // "--" stays as the properties text whenever no branch below replaces it, for
                // example for a tool at zero health or an Awesome item.
                _tooltipView.PropertiesLabel.Text = "--";
                _tooltipView.PropertiesLabel.Color = color;

                if (classification == InteractiveObjectClassification.Tool)
                {
                    float health = pickupable.GetHealth();

                    if (!Mathf.Approximately(health, 0f))
                    {
                        // Health is clamped to the range 0 to 1 and truncated to a whole percent:
                        // 0.756 gives 75, and 1.3 gives 100.
                        int percent = (int)(Mathf.Clamp01(health) * 100);
                        _tooltipView.PropertiesLabel.Text = string.Format("{0}% Durability", percent);
                    }
                    _tooltipView.ClassificationImage.Enable(true);
                    _tooltipView.ClassificationImage.Sprite = _tooltipView.ToolClassificationSprite;
                }
                else if (classification == InteractiveObjectClassification.Craftable)
                {
                    float health = pickupable.GetHealth();

                    if (!Mathf.Approximately(health, 0f))
                    {
                        int percent = (int)(Mathf.Clamp01(health) * 100);
                        _tooltipView.PropertiesLabel.Text = string.Format("{0}% Health", percent);
                    }
                    _tooltipView.ClassificationImage.Enable(true);
                    // Craftable items show health instead of durability but reuse the tool sprite.
                    _tooltipView.ClassificationImage.Sprite = _tooltipView.ToolClassificationSprite;
                }
                else if (classification == InteractiveObjectClassification.Food)
                {
                    // Servings are shown only when the object is an InteractiveObject_FOOD.
                    InteractiveObject_FOOD food = pickupable as InteractiveObject_FOOD;
                    if (food)
                    {
                        _tooltipView.PropertiesLabel.Text = string.Format("{0} Servings", food.Servings);
                        _tooltipView.ClassificationImage.Enable(true);
                        _tooltipView.ClassificationImage.Sprite = _tooltipView.FoodClassificationSprite;
                    }
                }
                else if (classification == InteractiveObjectClassification.Awesome)
                {
                    _tooltipView.ClassificationImage.Enable(true);
                    _tooltipView.ClassificationImage.Sprite = _tooltipView.AwesomeClassificationSprite;
                }
                else if (classification == InteractiveObjectClassification.Medical)
                {
                    _tooltipView.ClassificationImage.Enable(true);
                    _tooltipView.ClassificationImage.Sprite = _tooltipView.MedicalClassificationSprite;
                }
                else
                {
                    // Any other classification hides the image but keeps the label text and
                    // colour.
                    _tooltipView.ClassificationImage.Enable(false);
                }
            }
        }
    }
}
