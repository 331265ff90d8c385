/*
 * Runs the crafting dialogue. Initialize must be called first, because building the list reads the
 * crafter. SetCombinations rebuilds the combination buttons, each listing its distinct materials
 * and, where counts apply, how many are present out of how many are needed. Clicking a button
 * selects its combination, fills the title, description and preview, and enables Craft only if the
 * combination is valid. Craft then hands the selection to the CrafterPresenter. Show selects the
 * first button, so it needs at least one.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using Smooth.Slinq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.Crafting.UI
{
    public class CrafterDialoguePresenter : MonoBehaviour
    {
        /// <summary>
        /// Maps each button to its combination for click lookup; cleared on every SetCombinations.
        /// </summary>
        private Dictionary<CombinationButton, ConstructionCombination> _combinationButtonLookup =
            new Dictionary<CombinationButton, ConstructionCombination>();
        private List<CombinationButton> _comboButtons =
            new List<CombinationButton>();

        private Crafter _crafter;
        private CrafterPresenter _craftingPresenter;
        private CrafterDialogueView _view;
        /// <summary>
        /// The selected combination: set to the first entry by SetCombinations, changed by button
        /// clicks, and sent when Craft is pressed.
        /// </summary>
        private ConstructionCombination _combination;

        private void Awake()
        {
            _view = GetComponent<CrafterDialogueView>();
            _view.CraftButton.Click += CraftButton_Click;
            _view.CancelButton.Click += CancelButton_Click;
        }

        public void Initialize(CrafterPresenter presenter, Crafter crafter)
        {
            _craftingPresenter = presenter;
            _crafter = crafter;
        }

        /// <summary>
        /// Groups the combination's materials by their (IType, MType) pair, so each distinct pair
        /// gets one row however many times it is required.
        /// </summary>
        private void PopulateCombination(string name, ConstructionCombination combination)
        {
            CombinationButton combo = CreateCombinationButton();
            combo.Name.Text = name;
            _comboButtons.Add(combo);

            combination.Types
                .Slinq()
                .ToLookup(material => new { IType = material.IType, MType = material.MType }).SlinqAndDispose()
                .ForEach(
                distinctMaterial =>
                {
                    CombinationMaterial material = CreateCombinationButtonMaterial(combo);

                    // The description lookups use the dictionary indexer, so every object type
                    // listed (and every material type other than NONE) needs an entry.
                    string objTypeDescription = _crafter.InteractiveTypeDescriptionsLookup[distinctMaterial.key.IType];

                  
                        if (distinctMaterial.key.MType != MaterialType.NONE)
                        {
                            string matTypeDescription = _crafter.MaterialTypeDescriptionsLookup[distinctMaterial.key.MType];
                            material.Name.Text = string.Format("{0} {1}", matTypeDescription, objTypeDescription);
                        }
                        else
                        {
                            material.Name.Text = objTypeDescription;
                        }
                    

                    // Counts are shown only when the selected _combination is one of the crafter's
                    // CraftingCombinations; otherwise rows show just the name.
                    int indexOfCraftingSelection = _crafter.CraftingCombinations.IndexOf(_combination);

                    if (indexOfCraftingSelection != -1)
                    {
                        // Matching rule: if both types are set, both must match; if only the
                        // material type is set, only it must match; otherwise the object type is
                        // compared. The same rule is applied below to the objects being crafted.
                        int requiredCount = combination.Types
                        .Slinq()
                        .Where(m =>
                            {
                                if (distinctMaterial.key.MType != MaterialType.NONE && distinctMaterial.key.IType != InteractiveObjectType.NONE)
                                {
                                    return m.IType == distinctMaterial.key.IType && m.MType == distinctMaterial.key.MType;
                                }
                                else if (distinctMaterial.key.MType != MaterialType.NONE && distinctMaterial.key.IType == InteractiveObjectType.NONE)
                                {
                                    return m.MType == distinctMaterial.key.MType;
                                }
                                return m.IType == distinctMaterial.key.IType;
                            }).Count();
                        int presentCount = _crafter.ConstructingObjects
                        .Slinq()
                        .Select(m => new { IType = m.CType.IType, MType = m.CType.MType })
                        .Where(m =>
                            {
                                if (distinctMaterial.key.MType != MaterialType.NONE && distinctMaterial.key.IType != InteractiveObjectType.NONE)
                                {
                                    return m.IType == distinctMaterial.key.IType && m.MType == distinctMaterial.key.MType;
                                }
                                else if (distinctMaterial.key.MType != MaterialType.NONE && distinctMaterial.key.IType == InteractiveObjectType.NONE)
                                {
                                    return m.MType == distinctMaterial.key.MType;
                                }
                                return m.IType == distinctMaterial.key.IType;
                            }).Count();

                        // For example, 2 present against 3 required shows a red "2/3".
                        string countColorTag = presentCount < requiredCount ? "<color=red>" : "<color=white>";
                        material.Quantity.Text = countColorTag + presentCount + "</color>/" + requiredCount;
                        material.PreviewImage.Sprite = Icons.GetSmallIcon(distinctMaterial.key.IType);
                    }
                });

            // Stored on the combination and read when its button is clicked to enable Craft.
            combination.Valid = _crafter.AvailableCombinations.Contains(combination);
            _combinationButtonLookup.Add(combo, combination);
            // Craft stays disabled until a button is clicked.
            _view.CraftButton.Enable(false);
        }

        /// <summary>
        /// Destroys the previous buttons and throws on an empty list, since First needs an element.
        /// A category other than NONE and TOOL lists every combination sorted by tier. NONE shows
        /// only the first combination, under "MATERIALS". TOOL leaves the list empty.
        /// </summary>
        public void SetCombinations(IList<ConstructionCombination> combinations, Category category = Category.NONE)
        {
            _view.CombinationMaterialsContainer.transform.DestroyAllChildren();
            _combinationButtonLookup.Clear();

            _combination = combinations.First();

            _comboButtons.Clear();
            if (category != Category.NONE && category != Category.TOOL)
            {
                // OrderBy is stable, so combinations of equal tier keep their input order.
                IEnumerable<ConstructionCombination> items = combinations.OrderBy(c => c.Tier);

                foreach (ConstructionCombination item in items)
                {
                    PopulateCombination(item.Name, item);
                }
            }
            else
            {
                if (category == Category.TOOL)
                {
                    return;
                }

                PopulateCombination("MATERIALS", _combination);
            }
        }

        private void CombinationButton_Click(CombinationButton combinationButton)
        {
            _combination = _combinationButtonLookup[combinationButton];

            _view.CombinationTitle.Text = _combination.Name;
            _view.CombinationDescription.Text = _combination.Description;
            _view.CombinationPreview.Sprite = _combination.Sprite;
            _view.CraftButton.Enable(_combination.Valid);
        }

        /// <summary>
        /// Scrolls to the top and selects the first button, both for controller navigation and as
        /// the shown selection.
        /// </summary>
        public void Show()
        {
            _view.Show();
            _view.ScrollView.verticalNormalizedPosition = 1;
            EventSystem.current.SetSelectedGameObject(_comboButtons.First().gameObject);
            CombinationButton_Click(_comboButtons.First());
        }

        public void Hide()
        {
            _view.Hide();
        }

        private void CraftButton_Click()
        {
            _craftingPresenter.CraftCombination(_combination);
        }

        private void CancelButton_Click()
        {
            Hide();
        }

        private CombinationButton CreateCombinationButton()
        {
            GameObject combinationButtonInstance = Instantiate(_view.CombinationPrefab);
            CombinationButton combinationButton = combinationButtonInstance.GetComponent<CombinationButton>();
            // Passing false keeps the prefab's local layout values under the container.
            combinationButton.transform.SetParent(_view.CombinationMaterialsContainer.transform, false);
            combinationButton.Click += CombinationButton_Click;

            return combinationButton;
        }

        private CombinationMaterial CreateCombinationButtonMaterial(CombinationButton parent)
        {
            GameObject combinationMaterialInstance = Instantiate(_view.CombinationMaterialPrefab);
            CombinationMaterial combinationMaterial = combinationMaterialInstance.GetComponent<CombinationMaterial>();
            combinationMaterial.transform.SetParent(parent.MaterialContainer.transform, false);

            return combinationMaterial;
        }
    }
}
