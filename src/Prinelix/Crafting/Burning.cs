using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Makes an item burnable. FuelHours is what it adds to a campfire. Heat from a flame (Burn)
    /// sets it alight once it reaches the ignition heat; it then burns its fuel away in game time
    /// and is destroyed. On a campfire, catching fire lights the campfire instead.
    /// </summary>
    public class Burning : MonoBehaviour
    {
        #region Fields

        [SerializeField] private float _fuelHours;
        [SerializeField] private float _ignitionHeat = 3f;
        [SerializeField] private GameObject _flames;

        private float _heat;
        private bool _isBurning;

        #endregion

        #region Properties

        public float FuelHours { get { return _fuelHours; } }

        #endregion

        #region Unity Methods

        private void Awake()
        {
            InteractiveObject interactiveObject = GetComponent<InteractiveObject>();
            if (interactiveObject)
            {
                interactiveObject.Burning = this;
            }
        }

        private void Update()
        {
            if (!_isBurning)
                return;

            _fuelHours -= GameTime.DeltaTimeHour;
            if (_fuelHours <= 0)
            {
                _fuelHours = 0;
                SetBurning(false);

                InteractiveObject interactiveObject = GetComponent<InteractiveObject>();
                if (interactiveObject)
                    interactiveObject.Destroy();
                else
                    BravaNia.Destroy(gameObject);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Heats the item for this frame; a flame held on it calls this every frame.
        /// </summary>
        public void Burn(float heatPerSecond)
        {
            if (_isBurning)
                return;

            _heat += heatPerSecond * Time.deltaTime;
            if (_heat < _ignitionHeat)
                return;

            _heat = 0;

            Construction_CAMPFIRE fire = GetComponent<Construction_CAMPFIRE>();
            if (fire)
            {
                fire.Light();
            }
            else if (_fuelHours > 0)
            {
                SetBurning(true);
            }
        }

        private void SetBurning(bool burning)
        {
            _isBurning = burning;
            if (_flames)
            {
                _flames.SetActive(burning);
            }
        }

        public JObject Save()
        {
            JObject data = new JObject();
            data.AddField("FuelHours", _fuelHours);
            data.AddField("IsBurning", _isBurning);
            return data;
        }

        public void Load(JObject data)
        {
            _fuelHours = data.GetField("FuelHours").GetValue<float>();
            SetBurning(data.GetField("IsBurning").GetValue<bool>());
        }

        #endregion
    }
}
