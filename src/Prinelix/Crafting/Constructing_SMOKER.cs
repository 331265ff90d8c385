/*
 * Smokes a list of food items while the campfire in the same structure burns. Place, or a deferred
 * action during Load, binds the smoker to that fire through Initialize. The fire's start and stop
 * events start and stop the Smoke coroutine, which runs every frame, drops items that have been
 * picked up and smokes the rest. FireBurned hands elapsed hours to each item's SmokeManual. Items
 * join through AddSmokable, and Save and Load store the fire and item reference ids.
 */
using System.Collections;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting {
    public class Constructing_SMOKER : Constructing {
        private Construction_CAMPFIRE _fire;
        private List<Smoking> _smokables = new List<Smoking>();

        public override void Place() {
            base.Place();

            Construction_CAMPFIRE fire = Structure.GetConstruction<Construction_CAMPFIRE>();
            Initialize(fire);
        }

        /// <summary>
        /// Subscribes to the fire's events. If the fire is already burning, smoking starts at once,
        /// because no FireStarted event will arrive for a fire that is already lit.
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

        /// <summary>
        /// Unsubscribes so the fire no longer calls into this object after it is destroyed.
        /// </summary>
        private void OnDestroy() {
            if (_fire) {
                _fire.FireStarted -= Fire_FireStarted;
                _fire.FireStopped -= Fire_FireStopped;
                _fire.FireBurned -= Fire_FireBurned;
            }
        }

        #region FIRE

        private void Fire_FireStarted() {
            // Started by name so that StopCoroutine with the same string in Fire_FireStopped can
            // stop it.
            StartCoroutine("Smoke");
        }


        private void Fire_FireStopped() {
            StopCoroutine("Smoke");
        }

        /// <summary>
        /// Catch-up path: unlike the per-frame Smoke loop, this hands a whole span of hours to each
        /// item at once.
        /// </summary>
        private void Fire_FireBurned(float hours) {
            for (int i = 0; i < _smokables.Count; i++) {
                _smokables[i].SmokeManual(hours);
            }
        }

        private IEnumerator Smoke() {
            while (true) {
                // The index steps back after RemoveAt so the item that slid into slot i is checked
                // too.
                for (int i = 0; i < _smokables.Count; i++) {
                    if (_smokables[i].Food.IsPickedUp) {
                        _smokables.RemoveAt(i);
                        i--;
                    }
                }

                for (int i = 0; i < _smokables.Count; i++) {
                    _smokables[i].Smoke();
                }

                // Yields one frame, so smoking happens once per frame while the fire burns.
                yield return null;
            }
        }

        public bool AddSmokable(Smoking cookable) {
            // Duplicates are refused and reported with false.
            if (_smokables.DoesntContain(cookable)) {
                _smokables.Add(cookable);
                return true;
            }

            return false;
        }

        public bool RemoveSmokable(Smoking cookable) {
            return _smokables.Remove(cookable);
        }

        #endregion

        #region SAVING

        public override JObject Save() {
            JObject jsonData = base.Save();

            jsonData.AddField("Fire", _fire.ReferenceId);

            if (_smokables.Count > 0) {
                JObject smokableData = new JObject();
                for (int i = 0; i < _smokables.Count; i++) {
                    // Keys are numbered only to keep them distinct. Load reads the children in
                    // order and ignores the key names.
                    smokableData.AddField("[" + i + "]Smokable", _smokables[i].Food.ReferenceId);
                }

                jsonData.AddField("Smokables", smokableData);
            }

            return jsonData;
        }

        public override void Load(JObject data) {
            base.Load(data);

            // References are resolved in deferred actions because the fire and foods may not exist
            // yet while this object loads.
            string fireReference = data.GetField("Fire").GetValue<string>();
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                _fire =
                    Serialization.SavingUtilities
                        .FindObjectByReferenceIdOfType<Construction_CAMPFIRE>(fireReference);
                if (_fire) {
                    Initialize(_fire);
                } else {
                    Debug.LogError("Constructing_SMOKER::Load:: Error finding fire.");
                }
            });

            JObject smokableData = data.GetField("Smokables");
            if (smokableData != null && !smokableData.IsNull()) {
                LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                    for (int i = 0; i < smokableData.Children.Count; i++) {
                        string smokableReference = smokableData.Children[i].GetValue<string>();
                        InteractiveObject_FOOD smokable =
                            Serialization.SavingUtilities
                                .FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(smokableReference);
                        if (smokable) {
                            // Goes through AddSmokable, so a food listed twice is added only once.
                            AddSmokable(smokable.Smoking);
                        } else {
                            Debug.LogError("Constructing_SMOKER::Load:: Error finding smokable.");
                        }
                    }
                });
            }
        }

        #endregion
    }
}
