/*
 * Collects water into an attached container from a bucket hanging on the spit this collector snaps
 * to. Place takes the spit from the snapped connector, or Load finds it by reference later, and
 * Initialize subscribes to the spit's events. While the spit is cooking with a bucket on it,
 * Collect runs every 120 game minutes and moves one serving from the bucket into the container.
 * Burned hours from the fire trigger catch-up collections. Players can attach a water bottle, a
 * bucket or a drinkable coconut as the container, and a water UI shows how full it is.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting {
    public class Constructing_WATER_COLLECTOR : Constructing, IInteractable {
        /// <summary>
        /// Interval between collections, in game minutes. It is multiplied by
        /// GameTime.OneGameMinute to get the delay passed to InvokeRepeating.
        /// </summary>
        private const float INCREMENT_INTERVAL_MINUTES = 120;

        [SerializeField]
        private Transform _attachedPosition;
        [SerializeField]
        private AudioSource _collectingAudio;
        [SerializeField]
        private WaterUI _waterUI;

        private Constructing_SPIT _spit;
        [SerializeField]
        private bool _canInteract;
        private string _originalDisplayName;

        public bool CanInteract {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        public InteractiveObject_FOOD Container { get; set; }

        protected override void Awake() {
            base.Awake();

            _originalDisplayName = Selecting.DisplayName;
        }

        public override void Place() {
            base.Place();

            // The cast yields null when the snapped construction is not a spit.
            Constructing_SPIT spit = SnappedConnector.Constructing as Constructing_SPIT;
            Initialize(spit);
        }

        private void Initialize(Constructing_SPIT spit) {
            _spit = spit;

            _spit.StartedCooking += Spit_StartedCooking;
            _spit.StoppedCooking += Spit_StoppedCooking;
            _spit.Attached += Spit_Attached;
            _spit.Detached += Spit_Detached;
            _spit.Burned += Spit_Burned;

            // If the spit is already cooking, collection starts now rather than waiting for the
            // next StartedCooking event.
            if (_spit.IsCooking) {
                Spit_StartedCooking(_spit.Food);
            }
        }

        private void OnDestroy() {
            if (_spit) {
                _spit.StartedCooking -= Spit_StartedCooking;
                _spit.StoppedCooking -= Spit_StoppedCooking;
                _spit.Attached -= Spit_Attached;
                _spit.Detached -= Spit_Detached;
                _spit.Burned -= Spit_Burned;
            }
        }

        #region SPIT

        private void Spit_StartedCooking(InteractiveObject_FOOD food) {
            // Only a bucket on the spit starts collection. InvokeRepeating waits one full interval
            // before the first Collect, then repeats at the same interval.
            if (food && food.CType.IType == InteractiveObjectType.TOOLS_BUCKET) {
                InvokeRepeating("Collect", INCREMENT_INTERVAL_MINUTES * GameTime.OneGameMinute,
                    INCREMENT_INTERVAL_MINUTES * GameTime.OneGameMinute);
            }
        }

        private void Spit_StoppedCooking() {
            // Stops the audio and the repeating Collect together.
            _collectingAudio.Stop();
            CancelInvoke("Collect");
        }

        /// <summary>
        /// A bucket hung over a fire that is already burning gets no StartedCooking event, so
        /// collection starts from here instead.
        /// </summary>
        private void Spit_Attached(InteractiveObject_FOOD food) {
            if (_spit.IsCooking) {
                Spit_StartedCooking(food);
            }
        }

        /// <summary>
        /// Removing the food while the fire burns stops collection, even though the fire keeps
        /// burning.
        /// </summary>
        private void Spit_Detached() {
            if (_spit.IsCooking) {
                Spit_StoppedCooking();
            }
        }

        private void Spit_Burned(float hours) {
            // Runs one Collect per started hour, because the float is compared against an int
            // counter. For example, 2.5 hours gives 3 calls and 0 hours gives none.
            for (int i = 0; i < hours; i++) {
                Collect();
            }
        }

        #endregion

        #region INTERACTION

        public bool Interact() {
            return Detach();
        }

        public bool InteractWithObject(IBase obj) {
            if (!Container) {
                InteractiveObject_FOOD food = obj as InteractiveObject_FOOD;
                if (food) {
                    // Only water bottles, buckets and drinkable coconuts are accepted as
                    // containers.
                    if (food.CType.IType == InteractiveObjectType.FOOD_WATER_BOTTLE ||
                        food.CType.IType == InteractiveObjectType.TOOLS_BUCKET ||
                        food.CType.IType == InteractiveObjectType.FOOD_COCONUT_DRINKABLE) {
                        FISingleton<Holder>.Instance.DropCurrent();

                        Attach(food);
                        
                        return true;
                    }
                }
            } else {
                // With a container attached, using any object on the collector picks the container
                // up.
                return Interact();
            }

            return false;
        }

        private void Attach(InteractiveObject_FOOD container) {
            Container = container;

            Container.DisablePhysics();
            Container.transform.position = _attachedPosition.position -
                (Container.AttachingAnchor ? Container.AttachingAnchor.localPosition : Vector3.zero);
            Container.transform.rotation = _attachedPosition.rotation;

            _waterUI.Show();
            // The UI is sized by the container's full capacity, then shows its current servings.
            _waterUI.Initialize(Container.OriginalServings);
            _waterUI.Refresh(Container.Servings);

            Selecting.DisplayName = _originalDisplayName + " - " + Container.Selecting.DisplayName;
        }

        private bool Detach() {
            if (Container) {
                // The container stays attached if the holder refuses it.
                if (FISingleton<Holder>.Instance.Pickup(Container)) {
                    _waterUI.Hide();
                    Container = null;

                    Selecting.DisplayName = _originalDisplayName;

                    return true;
                }
            }

            return false;
        }

        #endregion

        private void Collect() {
            // Servings are drawn from the food on the spit, which is read again at each call, not
            // from the container.
            if (_spit.Food && _spit.Food.CType.IType == InteractiveObjectType.TOOLS_BUCKET) {
                if (_spit.Food.Servings > 0) {
                    // A serving leaves the bucket even when no container is attached or the
                    // container is full; the clamp only caps the container. Example: a container
                    // at 5 of 5 stays at 5 while the bucket drops by one.
                    _spit.Food.Servings--;
                    if (!_collectingAudio.isPlaying) {
                        _collectingAudio.Play();
                    }

                    if (Container) {
                        Container.Servings++;
                        Container.Servings = Mathf.Clamp(Container.Servings, 0, Container.OriginalServings);
                        _waterUI.Refresh(Container.Servings);
                    }
                } else {
                    // An empty bucket silences the audio but leaves the repeating invoke running.
                    if (_collectingAudio.isPlaying) {
                        _collectingAudio.Stop();
                    }
                }
            }
        }

        public override void Damage(float damage) {
            // Refuses destruction while a container is attached.
            if (Container) {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this with something attached.", 2);
            }
            else base.Damage(damage);
        }

        #region SAVING

        public override JObject Save() {
            JObject jsonData = base.Save();

            jsonData.AddField("Spit", _spit.ReferenceId);

            if (Container) {
                jsonData.AddField("Container", Container.ReferenceId);
            }

            return jsonData;
        }

        public override void Load(JObject data) {
            base.Load(data);

            // The spit and the container are resolved in deferred actions, since they may not be
            // loaded yet.
            string spitReference = data.GetField("Spit").GetValue<string>();
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                _spit = SavingUtilities.FindObjectByReferenceIdOfType<Constructing_SPIT>(spitReference);
                if (_spit) {
                    Initialize(_spit);
                } else {
                    Debug.LogError("Constructing_WATER_COLLECTOR::Load:: Error finding spit.");
                }
            });

            JObject containerReferenceData = data.GetField("Container");
            // The container is present in the save only when one was attached.
            if (containerReferenceData) {
                LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                    string containerReference = containerReferenceData.GetValue<string>();
                    Container = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(containerReference);
                    if (Container) {
                        Attach(Container);
                    } else {
                        Debug.LogError("Constructing_WATER_COLLECTOR::Load:: Error finding container.");
                    }
                });
            }
        }

        #endregion
    }
}
