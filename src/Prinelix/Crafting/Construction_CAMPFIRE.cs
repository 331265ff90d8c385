/*
 * A placeable campfire that burns fuel counted in game hours, up to twelve. Light starts the Burn
 * coroutine, which cooks the registered Cooking items and draws fuel each frame until the fire is
 * put out or runs dry; HourChanged jumps are applied in one step by BurnManual. Fuel comes from
 * burnable non-food objects passed to InteractWithObject, and the stick heights follow the fuel
 * level. Save records fuel, burning state, the current game time and cookable IDs. Load relinks
 * cookables in the deferred step, then in the post-loading step burns off the elapsed hours before
 * relighting.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prinelix.Utilities;
using Prinelix.Serialization;
using System.Reflection;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting
{
	public class Construction_CAMPFIRE : Constructing, IInteractable
	{
        #region Constants

        private const float MAXIMUM_FUEL_HOURS = 12;

        #endregion

        #region Fields

        [SerializeField]
        private Transform[] _sticksTransforms;

        [SerializeField]
        private ParticleSystem[] _particles;

        [SerializeField]
        private GameObject _light;
        
        [SerializeField]
        private AudioSource _cookingAudio;

        [SerializeField]
        private AudioSource _burningAudio;

        [SerializeField]
        private bool _canInteract;

        /// <summary>
        /// AddFuel and BurnManual clamp this to 0..12; the per-frame burn in RemoveFuel can leave
        /// it slightly below zero.
        /// </summary>
        [SerializeField]
        private float _fuelHours = MAXIMUM_FUEL_HOURS;

        private List<Cooking> _cookables = new List<Cooking>();

        /// <summary>
        /// Set by Burn, Extinguish and Load; the Burn loop runs while it stays true.
        /// </summary>
        private bool _isBurning;

        /// <summary>
        /// Fuel used per game hour by the per-frame burn.
        /// </summary>
        private float _efficiency = 1f;

        /// <summary>
        /// Amount passed to each Cooking.Burn call on every frame.
        /// </summary>
        private float _burningPerHour = 1f;

        /// <summary>
        /// Local Y of the sticks at zero fuel; full fuel raises them to 0.
        /// </summary>
        private float _emptyFuelStickPosition = -0.24f;

        private DateTime _startedTime;

        private String _originalDisplayName;

        private String _emptyDisplayName;

        #endregion

        #region Properties

        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        public bool IsBurning
        {
            get { return _isBurning; }
        }

        #endregion

        #region Events

        public event EmptyEventHandler FireStarted;
        protected virtual void OnFireStarted()
        {
            if (FireStarted != null)
                FireStarted();
        }

        public event EmptyEventHandler FireStopped;
        protected virtual void OnFireStopped()
        {
            if (FireStopped != null)
                FireStopped();
        }


        public event FloatEventHandler FireBurned;
        protected virtual void OnFireBurned(float hours)
        {
            if (FireBurned != null)
                FireBurned(hours);
        }

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            var selectedEvent = new UnityEngine.Events.UnityEvent();
            selectedEvent.AddListener(Selecting_Selected);
            
            // The object cast compares the reference itself instead of going through Unity's
            // overloaded null check.
            if ((object)this.Selecting != null)
                this.Selecting.OnSelected.Add(selectedEvent);
            _originalDisplayName = DisplayName;
            _emptyDisplayName = "Empty " + DisplayName;
        }

        protected override void Start()
        {
            base.Start();
            // While a level is loading, Load subscribes to GameTime instead.
            if (LevelLoader.IsLoading) return; // Loading
            Initialize();
        }

        void Selecting_Selected()
        {
            // Shows the "Empty" name once fuel is zero or below.
            if (_fuelHours > 0)
            {
                this.Selecting.DisplayName = _originalDisplayName;
                this.DisplayName = _originalDisplayName;
            }
            else
            {
                this.Selecting.DisplayName = _emptyDisplayName;
                this.DisplayName = _emptyDisplayName;
            }
        }

        void Initialize()
        {
            Singleton<GameTime>.Instance.HourChanged += GameTime_HourChanged;
        }

        private void OnDestroy()
        {
            // GameTime may already be gone at teardown, so the subscription is only removed if it
            // still exists.
            if(Singleton<GameTime>.Instance)
                Singleton<GameTime>.Instance.HourChanged -= GameTime_HourChanged;
            
            FireStarted = null;
            FireStopped = null;
        }

        #endregion

        #region IInteractable

        public bool Interact()
        {
            // A plain interaction can only put a burning fire out, and it returns true either way.
            if (_isBurning)
            {
                Extinguish();
            }

            return true;
        }

		public bool InteractWithObject(IBase obj)
		{
			InteractiveObject interactiveObject = obj.gameObject.GetComponent<InteractiveObject>();

			// Food and non-burnable objects fall through to Interact instead of being used as
			// fuel.
			if (interactiveObject.Burning && !(interactiveObject is InteractiveObject_FOOD))
			{
				if (interactiveObject.Burning.FuelHours > 0)
				{
					// A lit fire only takes fuel that fits under the cap, while an unlit one takes
					// any fuel while below the cap and the excess is clamped away. E.g. at 11
					// hours, a 4-hour stick is taken when unlit (11 < 12, clamped to 12) but
					// refused when lit (11 < 8 fails).
					if (_fuelHours < MAXIMUM_FUEL_HOURS - (_isBurning ? interactiveObject.Burning.FuelHours : 0))
					{
						AddFuel(interactiveObject.Burning.FuelHours);
                        // The fuel object is consumed only when accepted; a refused item returns
                        // false and stays held.
                        FISingleton<Holder>.Instance.ReleaseAndDestroy(interactiveObject);
						return true;
					}
				}
			}
			else return Interact();

			return false;
		}

        #endregion

        #region Public: Methods

        public void Light()
        {
            // Does nothing if the fire is already burning or has no fuel.
            if (!_isBurning && _fuelHours > 0)
                StartCoroutine(Burn());
        }

        #endregion

        #region Protected: Methods

        IEnumerator Burn()
        {
            _isBurning = true;

            OnFireStarted();

            _light.SetActive(true);

            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Play();
            }

            _burningAudio.Play();
            while (_isBurning)
            {
                // The cooking sound follows whether anything is on the fire.
                if (_cookables.Count > 0)
                {
                    if (!_cookingAudio.isPlaying) _cookingAudio.Play();

                    for (int i = 0; i < _cookables.Count; i++)
                    {
                        if (_cookables[i].Food.IsPickedUp)
                        {
                            // Picked-up food leaves the list, and stepping the index back keeps
                            // the next item from being skipped.
                            _cookables.RemoveAt(i);
                            i--;
                        }
                    }

                    for (int i = 0; i < _cookables.Count; i++)
                    {
                        _cookables[i].Burn(_burningPerHour);
                    }
                }
                else
                {
                    if (_cookingAudio.isPlaying) _cookingAudio.Stop();
                }

                // Fuel drops every frame; running out calls Extinguish, which ends this loop after
                // the yield.
                RemoveFuel();

                yield return null;
            }

            // The burning sound stops only when the loop ends; Extinguish itself does not touch
            // audio.
            _burningAudio.Stop();
            _cookingAudio.Stop();
        }

        void BurnManual(float hours)
        {
            // Cooking is limited to the fuel left: e.g. 3 hours of fuel and a 5-hour jump cook for
            // 3 hours, then fuel goes to -2 and is clamped to 0.
            float amount = Mathf.Clamp(_fuelHours, 0, hours);
            for (int i = 0; i < _cookables.Count; i++)
            {
                _cookables[i].BurnManual(amount);
            }

            OnFireBurned(amount);
            _fuelHours -= hours;

            _fuelHours = Mathf.Clamp(_fuelHours, 0, MAXIMUM_FUEL_HOURS);
        }

        void AddFuel(float hours)
        {
            _fuelHours += hours;
            _fuelHours = Mathf.Clamp(_fuelHours, 0, MAXIMUM_FUEL_HOURS);

            // The sticks rise with the new fuel level.
            RepositionSticks();
        }

        void RemoveFuel()
        {
            _fuelHours -= _efficiency * GameTime.DeltaTimeHour;

            if (_fuelHours <= 0) Extinguish();

            RepositionSticks();
        }

        public bool AddCookable(Cooking cookable)
        {
            // Duplicates are rejected, and the return value tells whether the item was added.
            if (_cookables.DoesntContain<Cooking>(cookable))
            {
                _cookables.Add(cookable);
                return true;
            }

            return false;
        }


        public bool RemoveCookable(Cooking cookable)
        {
            return _cookables.Remove(cookable);
        }

        void GameTime_HourChanged(float hours)
        {
            // Hour jumps only consume fuel while the fire is lit.
            if (!_isBurning) return;

            BurnManual(hours);
        }

        void Extinguish()
        {
            // Repeat calls do nothing, so FireStopped fires once per burn.
            if (!_isBurning) return;

            _isBurning = false;

            OnFireStopped();

            _light.SetActive(false);

            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Stop();
            }
        }

        void RepositionSticks()
        {
            foreach (Transform transform in _sticksTransforms)
            {
                var localPos = transform.localPosition;
                // Height scales linearly with fuel as -0.24 + 0.24 * fuel / 12, so 6 hours gives
                // -0.12 and 12 gives 0. At 0 fuel the float division yields infinity, which makes
                // the offset term 0 and leaves the sticks at -0.24.
                localPos.y = _emptyFuelStickPosition + (Mathf.Abs(_emptyFuelStickPosition) / (MAXIMUM_FUEL_HOURS / _fuelHours));
                // The clamp catches the negative fuel that RemoveFuel can leave, which would
                // otherwise push the sticks below the empty height.
                localPos.y = Mathf.Clamp(localPos.y, _emptyFuelStickPosition, 0);
                transform.localPosition = localPos;
            }
        }

        #endregion

        #region Damageable

        public override void Damage(float damage)
        {
            for (int i = 0; i < MyConnectors.Length; i++)
            {
                // An invalid connector has another construction on it, so the campfire cannot be
                // damaged while something depends on it.
                if (!MyConnectors[i].IsValid)
                {
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. Another crafted item depends on it.", 2f);
                    return;
                }
            }

            base.Damage(damage);
        }
        
        #endregion

        #region Public: Save/Load

        public override JObject Save()
		{
            var data = base.Save();

            data.AddField("FuelHours", JSerializer.Serialize(this._fuelHours));
            data.AddField("IsBurning", JSerializer.Serialize(this._isBurning));
            // Stores the current game time; Load measures the hours elapsed since then and burns
            // off that much fuel.
            data.AddField("TimeLeft", JSerializer.Serialize(GameTime.Now));

            if (_cookables.Count > 0)
            {
                var cContainer = new JObject();
                for (int i = 0; i < _cookables.Count; i++)
                {
                    // Cookables are stored by their food's reference ID, and the container is left
                    // out when there are none.
                    cContainer.AddField("[" + i + "]Cookable", _cookables[i].Food.ReferenceId);
                }

                data.AddField("Cookables", cContainer);
            }

            return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

            var fuelData = data.GetField("FuelHours");
            if (fuelData) _fuelHours = fuelData.GetValue<float>();

            var isBurningData = data.GetField("IsBurning");
            if (isBurningData) _isBurning = isBurningData.GetValue<bool>();

            // Catch-up only applies to a fire saved while lit; the Burn coroutine is not running
            // yet even though _isBurning is true.
            if (_isBurning)
            {
                var timeLeftData = data.GetField("TimeLeft");
                if (timeLeftData)
                {
                    var timeLeft = JSerializer.Deserialize<DateTime>(timeLeftData);
                    // Hours of game time since the save, applied later by BurnManual.
                    var elapsed = GameTime.GetHoursSince(timeLeft);

                    LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        var cooablesData = data.GetField("Cookables");
                        if (cooablesData != null && !cooablesData.IsNull())
                        {
                            for (int i = 0; i < cooablesData.Children.Count; i++)
                            {
                                var cookableData = cooablesData.Children[i].GetValue<string>();
                                var cookableObject = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(cookableData);

                                if (cookableObject)
                                {
                                    // Found food rejoins the fire through AddCookable; IDs with no
                                    // match are skipped without a log.
                                    AddCookable(cookableObject.Cooking);
                                }
                            }
                        }
                    });

                    // Need to do this after loading otherwise our cookables will be lost as they are spawned into the level after the world loads.
                    LevelLoader.CurrentLoader.PostLoading.Add(() =>
                    {
                        // Burns off the elapsed hours in one step, cooking the relinked food and
                        // reducing fuel.
                        BurnManual(elapsed);

                        if (_fuelHours <= 0)
                        {
                            // Extinguish takes effect here because _isBurning was restored as
                            // true.
                            Extinguish();
                            RepositionSticks();
                        }
                        else if (_fuelHours > 0)
                            StartCoroutine(Burn());
                    });

                }
            }

            // Start skips this while loading, so Load subscribes to hour changes itself.
            Initialize();
            // Sets the stick heights from the loaded fuel.
            RepositionSticks();
		}

		#endregion
	}
}
