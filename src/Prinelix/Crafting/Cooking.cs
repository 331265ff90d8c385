using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Cooks a food item over a fire: a burning campfire calls Burn every frame, and BurnManual for
    /// a jump in game time. The food is cooked after _cookingHours on the fire.
    /// </summary>
    public class Cooking : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private InteractiveObject_FOOD _food;

        [SerializeField]
        private float _cookingHours = 1f;

        private float _cookedHours;

        #endregion

        #region Properties

        public InteractiveObject_FOOD Food { get { return _food; } }

        #endregion

        #region Methods

        private void Awake()
        {
            _food.Cooking = this;
        }

        public void Burn(float burningPerHour)
        {
            BurnManual(burningPerHour * GameTime.DeltaTimeHour);
        }

        public void BurnManual(float hours)
        {
            _cookedHours = Mathf.Clamp(_cookedHours + hours, 0, _cookingHours);
        }

        /// <summary>
        /// The share of the cooking still to do, from 100 (raw) to 0 (cooked). Eating takes it as
        /// the chance to vomit, so raw food is likely to make the player sick.
        /// </summary>
        public float GetCookingProgress()
        {
            if (_cookingHours <= 0)
                return 0f;

            return 100f * (1f - Mathf.Clamp01(_cookedHours / _cookingHours));
        }

        public JObject Save()
        {
            JObject data = new JObject();
            data.AddField("CookedHours", _cookedHours);
            return data;
        }

        public void Load(JObject data)
        {
            _cookedHours = data.GetField("CookedHours").GetValue<float>();
        }

        #endregion
    }
}
