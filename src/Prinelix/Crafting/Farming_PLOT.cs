/*
 * Wraps a Plot component as a placeable construction and routes items used on it. Awake subscribes
 * to the plot's Planted event so the crop name is appended to the display name. InteractWithObject
 * plants seeds, clears the crop with a hoe, or waters from a bucket or bottle. Place, Save and
 * Load are passed through to the plot.
 */
using System;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using FullInspector;
using UnityEngine;

namespace Prinelix.Crafting {
    [RequireComponent(typeof(Plot))]
    public class Farming_PLOT : ConstructionObject {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Plot _plot;

        protected override void Awake() {
            base.Awake();

            _plot.Planted += Plot_Planted;
        }

        /// <summary>
        /// Besides unsubscribing, this clears the crop when the plot object goes away.
        /// </summary>
        private void OnDestroy() {
            if (_plot != null) {
                _plot.Planted -= Plot_Planted;
                _plot.ClearCrop();
            }
        }

        private void Plot_Planted(string name) {
            // Appends to the name rather than replacing it; the hoe branch later resets the name
            // to a fixed string.
            Selecting.DisplayName += " - " + name;
        }

        public override bool InteractWithObject(IBase obj) {
            // Checks run in this order: plantable item, hoe, bucket, water bottle, then plain
            // interaction.
            Plantable plant = obj.gameObject.GetComponent<Plantable>();

            if (plant) {
                bool planted = _plot.Plant(plant);
                if (planted) {
                    // The seed item is consumed only when planting succeeds.
                    FISingleton<Holder>.Instance.ReleaseAndDestroy(obj as IPickupable);
                }

                return planted;
            } else if (obj is Constructable_HOE) {
                bool cleared = _plot.ClearCrop();
                if (cleared) {
                    Selecting.DisplayName = "Farming Plot";
                }

                return cleared;
            } else {
                InteractiveObject_BUCKET bucket = obj as InteractiveObject_BUCKET;
                if (bucket) {
                    // A bucket with no servings returns false and does not fall through to the
                    // bottle check or Interact.
                    if (bucket.Servings > 0) {
                        // The bucket's salt flag is passed on, whereas bottles always water with
                        // fresh water.
                        bool watered = _plot.WaterCrop(bucket.IsSalty);
                        if (watered) {
                            // A serving is spent only when the plot accepts the water.
                            bucket.Servings--;
                        }

                        return watered;
                    }

                    return false;
                }

                bool isBottle = obj.CType.IType == InteractiveObjectType.FOOD_WATER_BOTTLE;
                if (isBottle) {
                    InteractiveObject_FOOD bottle = obj as InteractiveObject_FOOD;
                    if (bottle.Servings > 0) {
                        bool watered = _plot.WaterCrop(false);
                        if (watered) {
                            bottle.Servings--;
                        }

                        return watered;
                    }

                    return false;
                }

                return Interact();
            }
        }

        public override void Place() {
            base.Place();

            _plot.Place();
        }

        public override JObject Save() {
            JObject jsonData = base.Save();

            // Plot errors are logged, so the rest of this construction's data is still returned
            // and saved.
            try {
                JObject plotData = _plot.Save();
                if (plotData) {
                    jsonData.AddField("Plot", plotData);
                }
            } catch (Exception ex) {
                Debug.LogError("Farming_PLOT::Save:: Error saving plot.\n" + ex);
            }

            return jsonData;
        }

        public override void Load(JObject data) {
            base.Load(data);

            try {
                JObject plotData = data.GetField("Plot");
                // A save without a Plot field leaves the plot in its default state.
                if (plotData) {
                    _plot.Load(plotData);
                }
            } catch (Exception ex) {
                Debug.LogError("Farming_PLOT::Load:: Error loading plot.\n" + ex);
            }
        }
    }
}
