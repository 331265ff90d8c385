/*
 * Holds one food item over the campfire of its structure and relays the fire's state to listeners.
 * The fire is bound on Place, or by a deferred action during Load. When the fire starts or stops,
 * IsCooking flips and StartedCooking or StoppedCooking fires, and FireBurned is forwarded as
 * Burned. Interacting with a held food attaches it: it is placed at the attach point, its Cooking
 * component is registered with the fire, and its name is appended to the display name. Plain
 * interaction picks it back up. Other constructions, such as the water collector, subscribe to
 * these events.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting {
    public class Constructing_SPIT : Constructing, IInteractable {
        [SerializeField]
        private Transform _attachedPosition;
        [SerializeField]
        private bool _canInteract;
        private Construction_CAMPFIRE _fire;
        /// <summary>
        /// Set only by the fire handlers, so it tracks the fire rather than whether any food is
        /// attached.
        /// </summary>
        private bool _isCooking;
        /// <summary>
        /// Captured in Awake so Attach and Detach rebuild the name from this base each time instead
        /// of appending to it repeatedly.
        /// </summary>
        private string _originalDisplayName;

        public bool CanInteract {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        public InteractiveObject_FOOD Food { get; set; }

        public bool IsCooking {
            get { return _isCooking; }
        }

        public event FoodEventHandler Attached;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a listener removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnAttached(InteractiveObject_FOOD food) {
            FoodEventHandler handler = Attached;
            if (handler != null) {
                handler(food);
            }
        }

        public event EmptyEventHandler Detached;

        protected virtual void OnDetached() {
            Detached?.Invoke();
        }

        public event FoodEventHandler StartedCooking;

        protected virtual void OnStartedCooking(InteractiveObject_FOOD food) {
            StartedCooking?.Invoke(food);
        }

        public event EmptyEventHandler StoppedCooking;

        protected virtual void OnStoppedCooking() {
            StoppedCooking?.Invoke();
        }

        public event FloatEventHandler Burned;

        protected virtual void OnBurnt(float hours) {
            Burned?.Invoke(hours);
        }

        protected override void Awake() {
            base.Awake();

            _originalDisplayName = Selecting.DisplayName;

            // Refreshes the displayed name with the food's name whenever this object is selected.
            UnityEvent onSelected = new UnityEvent();
            onSelected.AddListener(CheckAttached);
            if (Selecting) Selecting.OnSelected.Add(onSelected);
        }

        /// <summary>
        /// Only adds the food's name. With no food attached, the name is left as Detach set it.
        /// </summary>
        private void CheckAttached() {
            if (Food) {
                Selecting.DisplayName = _originalDisplayName + " - " + Food.Selecting.DisplayName;
            }
        }

        public override void Place() {
            base.Place();

            Construction_CAMPFIRE fire = Structure.GetConstruction<Construction_CAMPFIRE>();
            Initialize(fire);
        }

        /// <summary>
        /// If the fire is already burning, Fire_FireStarted runs now, so listeners see cooking
        /// start without waiting for a new event.
        /// </summary>
        private void Initialize(Construction_CAMPFIRE fire) {
            _fire = fire;

            _fire.FireStarted += Fire_FireStarted;
            _fire.FireStopped += Fire_FireStopped;
            _fire.FireBurned += Fire_FireBurned;

            if (_fire.IsBurning) {
                Fire_FireStarted();
            }
        }

        private void OnDestroy() {
            if (_fire) {
                _fire.FireStarted -= Fire_FireStarted;
                _fire.FireStopped -= Fire_FireStopped;
                _fire.FireBurned -= Fire_FireBurned;
            }

            // Clearing the events drops every subscriber's reference held by this object.
            Attached = null;
            Detached = null;
            StartedCooking = null;
            StoppedCooking = null;
            Burned = null;
        }

        #region FIRE

        private void Fire_FireStarted() {
            _isCooking = true;
            // Food may be null here; listeners receive whatever is attached, if anything.
            OnStartedCooking(Food);
        }

        private void Fire_FireStopped() {
            _isCooking = false;
            OnStoppedCooking();
        }

        private void Fire_FireBurned(float hours) {
            OnBurnt(hours);
        }

        #endregion

        #region INTERACTION

        /// <summary>
        /// Plain interaction only ever removes food. It returns false when nothing is attached or
        /// when the holder cannot take the item.
        /// </summary>
        public bool Interact() {
            return Detach();
        }

        public bool InteractWithObject(IBase obj) {
            // A second item is refused while one is already attached.
            if (!Food) {
                InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;
                if (food) {
                    // The held item is dropped from the hand before it is fixed to the spit.
                    FISingleton<Holder>.Instance.DropCurrent();
                    
                    Attach(food);
                    
                    return true;
                }
            }

            return false;
        }

        private void Attach(InteractiveObject_FOOD food) {
            Food = food;

            Food.DisablePhysics();
            // Subtracting the anchor's local position lines the food's anchor up with the attach
            // point; with no anchor, the food's origin is used. Example, ignoring rotation and
            // scale: an attach point at (0,1,0) and an anchor at (0,0.2,0) put the food at
            // (0,0.8,0).
            Food.transform.position = _attachedPosition.position -
                (Food.AttachingAnchor ? Food.AttachingAnchor.localPosition : Vector3.zero);
            Food.transform.rotation = _attachedPosition.rotation;

            // Only foods with a Cooking component are registered with the fire; other foods just
            // hang on the spit.
            if (Food.Cooking) {
                _fire.AddCookable(Food.Cooking);
            }

            Selecting.DisplayName = _originalDisplayName + " - " + food.Selecting.DisplayName;

            OnAttached(Food);
        }

        private bool Detach() {
            if (Food) {
                // The food stays attached if the holder refuses to pick it up.
                if (FISingleton<Holder>.Instance.Pickup(Food)) {
                    if (Food.Cooking) {
                        _fire.RemoveCookable(Food.Cooking);
                    }

                    Food = null;

                    OnDetached();

                    Selecting.DisplayName = _originalDisplayName;

                    return true;
                }
            }

            return false;
        }

        #endregion

        public override void Damage(float damage) {
            // Refuses with a notification while food is attached, or while any connector reports
            // itself invalid. The base damage runs only when neither applies.
            if (Food) {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this with something attached.", 2);
            } else {
                for (int i = 0; i < MyConnectors.Length; i++) {
                    if (!MyConnectors[i].IsValid) {
                        Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                        Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. Another crafted item depends on it.", 2);
                        return;
                        
                    }
                }
                
                base.Damage(damage);
            }
        }

        #region SAVING

        public override JObject Save() {
            JObject jsonData = base.Save();

            jsonData.AddField("Fire", _fire.ReferenceId);

            if (Food) {
                jsonData.AddField("Food", Food.ReferenceId);
            }

            return jsonData;
        }

        public override void Load(JObject data) {
            base.Load(data);

            // The fire and the food are looked up in deferred actions because the referenced
            // objects may not be loaded yet.
            string fireReference = data.GetField("Fire").GetValue<string>();
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                _fire = SavingUtilities.FindObjectByReferenceIdOfType<Construction_CAMPFIRE>(fireReference);
                if (_fire) {
                    Initialize(_fire);
                } else {
                    Debug.LogError("Constructing_SPIT::Load:: Error finding fire.");
                }
            });

            JObject foodReferenceData = data.GetField("Food");
            // Food is saved only when attached, so a missing field means the spit was empty.
            if (foodReferenceData) {
                LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                    string foodReference = foodReferenceData.GetValue<string>();
                    Food = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(foodReference);
                    if (Food) {
                        // Attach reruns positioning, fire registration and naming, exactly as for
                        // a live attach.
                        Attach(Food);
                    } else {
                        Debug.LogError("Constructing_SPIT::Load:: Error finding food.");
                    }
                });
            }
        }

        #endregion
    }
}
