/*
 * Manages the item in the player's hand and its exchange with the inventory storage. A short
 * Pickup press that the Interacter lets fall through picks up the raycast target. If the hand is
 * empty, the target goes into the hand; otherwise it goes into storage. A storage selection change
 * moves an item into the hand or empties the hand, with the previous item pushed back into
 * storage. After picking up or selecting, it tries to reload the held item, taking input control
 * during pickup and reload animations. Save and Load persist the held item under a "CurrentObject"
 * field.
 */
using System.Collections;
using Prinelix.Serialization.Json;
using Prinelix.Serialization;
using Prinelix.Utilities;
using UnityEngine;


namespace Prinelix.Crafting
{
    public class Holder : FISingleton<Holder>, IInputHandler, ISaveable
    {
        [SerializeField]
        private Transform _holdingContainer;

        [SerializeField]
        private IStorage<IPickupable> _storage;

        /// <summary>
        /// Item in the hand; null means empty hands. Select, SelectHands and DropCurrent change it.
        /// </summary>
        private IPickupable _currentObject;
        
        [SerializeField]
        private EventItemProxies _proxies;

        private IInputController _controller;
        private Raycaster _raycaster;
        private Interacter _interacter;

        private Animater _animater;

        public IStorage<IPickupable> Storage
        {
            get { return _storage; }
        }

        public IPickupable CurrentObject
        {
            get { return _currentObject; }
        }

        public EventItemProxies Proxies
        {
            get { return _proxies; }
        }

        private void Start()
        {
            // Start needs _storage assigned in the inspector before subscribing. Initialize must
            // also have run, because both subscriptions are removed in OnDestroy.
            _animater = FindObjectOfType<Animater>();
            _storage.SelectionChanged += Storage_SelectionChanged;
        }
        
        public void Initialize(IInputController controller, Raycaster raycaster, Interacter interacter)
        {
            _controller = controller;
            _raycaster = raycaster;
            _interacter = interacter;
            _interacter.InteractingFellThrough += Interacter_InteractingFellThrough;
        }

        private void OnDestroy()
        {
            _storage.SelectionChanged -= Storage_SelectionChanged;
            _interacter.InteractingFellThrough -= Interacter_InteractingFellThrough;
        }

        public void CheckInput()
        {
            if (CInput.GetKeyDown("DropItem"))
            {
                DropCurrent();
            }
            else if (CInput.GetKeyDown("FreeHands"))
            {
                SelectHands();
            }
        }

        private void Interacter_InteractingFellThrough()
        {
            // Picks up only objects it can pick up, that are not already in hand and that storage
            // can accept.
            var pickupable = _raycaster.CurrentObject as IPickupable;
            if (!pickupable.IsNullOrDestroyed() &&
                pickupable.CanPickUp && _currentObject != pickupable && _storage.CanPush(pickupable))
            {
                Pickup(pickupable);
            }
        }

        public bool Pickup(IPickupable pickupable, System.Action onSuccess = null)
        {
            // Always allowed with empty hands, since the item then goes straight into the hand
            // instead of storage.
            var key = _currentObject == null || _storage.CanPush(pickupable);
            if (key)
            {
                StartCoroutine(Pickup_Sequence(pickupable, onSuccess));
            }
            return key;
        }

        private IEnumerator Pickup_Sequence(IPickupable pickupable, System.Action onSuccess)
        {
            _controller.TakeControl(this);

            _animater.PlayPickupAnimation();

            // Waits 0.3 s into the pickup animation before the item actually moves, with input
            // control held throughout.
            yield return new WaitForSeconds(0.3f);
            
            onSuccess?.Invoke();
            // Callback order: the caller's onSuccess first, then placement, then a reload attempt
            // that uses the new item as the candidate.
            PickupCallback(pickupable);
            // Reload returns null when there is nothing to reload, so this yield then waits one
            // frame before releasing control.
            yield return Reload(pickupable);
            _controller.ReleaseControl();
        }

        private void PickupCallback(IPickupable pickupable)
        {
            if (_currentObject.IsNullOrDestroyed())
            {
                Select(pickupable);
            }
            else
            {
                _storage.Push(pickupable);
            }
        }

        public void DropCurrent()
        {
            if (!_currentObject.IsNullOrDestroyed())
            {
                IPickupable pickupable = _currentObject;

                // The previous item is passed to PopNext below, after the hand has been cleared.
                _storage.Pop(_currentObject);
                _currentObject.Hold(false);
                _currentObject = null;
                _animater.Hold(null);

                _storage.PopNext(pickupable);
                
                _raycaster.Reset();
            }
        }

        public void HideCurrent()
        {
            if (!_currentObject.IsNullOrDestroyed() && _currentObject.gameObject.activeSelf)
                _currentObject.gameObject.SetActive(false);
        }

        public void ShowCurrent()
        {
            if (!_currentObject.IsNullOrDestroyed() && !_currentObject.gameObject.activeSelf)
                _currentObject.gameObject.SetActive(true);
        }

        public bool CheckCurrent()
        {
            // Also true while an item proxy is shown without a real held object, for example the
            // drill during fire lighting.
            return _currentObject != null || _proxies.CheckProxiesActive();
        }

        public void ReleaseAndDestroy(IPickupable pickupable)
        {
            if (_currentObject == pickupable)
            {
                DropCurrent();
            }
            else
            {
                _storage.Pop(pickupable);
            }

            pickupable.transform.CheckForProjectilesInChildren();
            pickupable.gameObject.Destroy();
        }

        private void Select(IPickupable pickupable)
        {
            // Removes the new item from storage first, then tries to store the current one. If
            // storage rejects it, the new item is pushed back and the hand is left unchanged.
            _storage.Pop(pickupable);
            if (!_currentObject.IsNullOrDestroyed())
            {
                if (!_storage.Push(_currentObject))
                {
                    _storage.Push(pickupable);
                    return;
                }

                _currentObject.Hold(false);
                _currentObject = null;
            }
            
            _currentObject = pickupable;
            _currentObject.Store();
            _currentObject.transform.CheckForProjectilesInChildren();
            // Detaches from any previous parent before assigning the holding container. The item
            // then sits at the container's origin with identity rotation.
            _currentObject.transform.parent = null;
            _currentObject.TransformParent = _holdingContainer;
            _currentObject.Parent();
            _currentObject.transform.localRotation = Quaternion.identity;
            _currentObject.transform.localPosition = Vector3.zero;
            _currentObject.Hold(true);

            _animater.Hold(_currentObject);
            // A manual reload skips the CanReloadWith check, so a freshly selected reloadable that
            // is not yet reloaded always starts its reload animation.
            Reload(null, true);
            _raycaster.Reset();
        }

        private void SelectHands()
        {
            // Hands are only freed if storage accepts the current item; otherwise nothing changes.
            if (!_currentObject.IsNullOrDestroyed() && _storage.Push(_currentObject))
            {
                _currentObject.Hold(false);
                _currentObject = null;
                _animater.Hold(null);

                _raycaster.Reset();
            }
        }

        public void Storage_SelectionChanged(IPickupable pickupable)
        {
            // A null or destroyed selection means the storage selected empty hands.
            if (pickupable.IsNullOrDestroyed())
            {
                SelectHands();
            }
            else
                Select(pickupable);
        }

        private Coroutine Reload(IPickupable pickupable, bool manual = false)
        {
            var reloadable = _currentObject as IReloadable;

            // Needs a reloadable held item that is not yet reloaded, plus either a manual request
            // or a compatible candidate item.
            if (!reloadable.IsNullOrDestroyed() && 
                !reloadable.Reloaded && 
                (manual || reloadable.CanReloadWith(pickupable)))
            {
                return StartCoroutine(Reload_Sequence(reloadable));
            }

            return null;
        }

        private IEnumerator Reload_Sequence(IReloadable reloadable)
        {
            _controller.TakeControl(this);
            // Holds input control for the length of the reload animation, passing the item's
            // Reload method to the animater.
            yield return _animater.Play(reloadable.ReloadAnimation, reloadable.Reload);
            _controller.ReleaseControl();
        }

        #region Saving and Loading

        public JObject Save()
        {
            var json = new JObject();
            if (!_currentObject.IsNullOrDestroyed())
            {
                var saveData = SavingUtilities.SavePrefabToJObject(_currentObject);
                // If prefab serialization fails, no "CurrentObject" field is written and only an
                // error is logged.
                if (saveData)
                {
                    json.AddField("CurrentObject", saveData);
                }
                else
                {
                    Debug.LogError("Holder::Save:: Error saving current object.\n\nName: " +
                                   _currentObject.gameObject.name +
                                   "\nReference Id: " + _currentObject.ReferenceId);
                }
            }
            else
            {
                // Writes the string "Empty" when nothing is held.
                json.AddField("CurrentObject", "Empty");
            }

            return json;
        }

        public void Load(JObject data)
        {
            var currentObjectData = data.GetField("CurrentObject");
            if (currentObjectData)
            {
                var go = SavingUtilities.LoadPrefabFromJData(currentObjectData);
                if (go)
                {
                    var pickupable = go.GetComponent<BaseObject>() as IPickupable;
                    // Select puts the loaded object in hand and runs a manual reload check, as a
                    // storage selection would.
                    Select(pickupable);
                }
                else
                {
                    Debug.LogError("Holder::Load:: Error loading saved holding object.");
                }
            }
        }
        #endregion
    }
}
