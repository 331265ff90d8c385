/*
 * Marks an object that a farming plot accepts for planting, carrying an inspector-set PlantType.
 */
using UnityEngine;

namespace Prinelix.Crafting {
    public class Plantable : MonoBehaviour {

        [SerializeField]
        private PlantType _plantType;

        public PlantType PlantType {
            get { return _plantType; }
        }
    }
}
