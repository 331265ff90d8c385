/*
 * Inspector-serializable settings for one plant type: harvest time, plant and harvested prefabs,
 * and a quantity that defaults to four.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting {
    [Serializable]
    public class PlantData {
        public float HarvestTime;
        public GameObject PlantPrefab;
        public GameObject HarvestedPrefab;
        public int Quantity = 4;
    }
}
