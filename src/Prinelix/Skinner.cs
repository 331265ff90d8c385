/*
 * Runs the knife skinning interaction. After Initialize hooks into the Interacter, a skinning
 * action is offered whenever the held item is a refined knife and the target is skinnable and
 * allows it. DoSkinning checks that the inventory has room for the meat. A timed coroutine then
 * takes input control, freezes menus, movement and camera, and plays the animation with knife,
 * blood and meat props. It grants one meat and unfreezes everything. The chosen target is kept in
 * _skinnable between these steps.
 */
using System.Collections.Generic;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Utilities;
using MovementEffects;
using UnityEngine;

namespace Prinelix
{
    public class Skinner : MonoBehaviour, IInputHandler
    {
        private IInputController _controller;
        private Raycaster _raycaster;
        private Interacter _interacter;
        private EventItemProxies _itemProxies;
        private bool _time;
        private float _timer;
        [SerializeField]
        private GameObject _bloodPrefab;
        [SerializeField]
        private Transform _bloodParent;
        [SerializeField]
        private InteractiveObject _smallMeatPrefab;
        [SerializeField]
        private InteractiveObject _mediumMeatPrefab;
        [SerializeField]
        private InteractiveObject _largeMeatPrefab;
        [SerializeField]
        private AudioClip _skinningAudioClip;
        [SerializeField]
        private AudioClip[] _successAudioClips;
        [SerializeField]
        private AudioClip[] _failureAudioClips;
        [SerializeField]
        private GameAction _action;
        /// <summary>
        /// Set while gathering interaction actions, read by DoSkinning and the sequence, and
        /// cleared when the sequence ends.
        /// </summary>
        private ISkinnable _skinnable;
        void Start()
        {
            _itemProxies = (EventItemProxies)FindObjectOfType(typeof(EventItemProxies));
        }
        /// <summary>
        /// Must run before this object is destroyed, because OnDestroy unsubscribes through
        /// _interacter.
        /// </summary>
        public void Initialize(IInputController controller, Raycaster raycaster, Interacter interacter)
        {
            _controller = controller;
            _raycaster = raycaster;
            _interacter = interacter;
            _interacter.GetInteractionActions += Interacter_GetInteractionActions;
        }
        void OnDestroy()
        {
            _interacter.GetInteractionActions -= Interacter_GetInteractionActions;
        }
        private void Interacter_GetInteractionActions(IBase obj)
        {
            // With nothing held, the null-conditional yields null, which never equals the knife
            // type, so knife is false.
            bool knife = Holder.Instance.CurrentObject?.CType.IType == InteractiveObjectType.TOOLS_REFINED_KNIFE;
            if (knife)
            {
                // The as-cast gives null for targets that are not ISkinnable; the
                // IsNullOrDestroyed check guards the CanSkin read below.
                _skinnable = _raycaster.CurrentObject.gameObject.GetComponent<BaseObject>() as ISkinnable;
                if (!_skinnable.IsNullOrDestroyed())
                {
                    // For a bird, CanSkin is true only once it is dead, so live birds never get
                    // the action.
                    if (_skinnable.CanSkin) _interacter.InteractionActions.Add(_action);
                }
            }
        }
        public void CheckInput()
        {

        }
        public void DoSkinning(IBase obj)
        {
            // Room for one meat of the target's size is checked before anything starts, so a full
            // inventory only shows a two-second notice.
            if (!Holder.Instance.Storage.CanPush(GetMeatPrefab(_skinnable.MeatType)))
            {
                Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                Singleton<NotificationSystem>.Instance.NewNotification("Not enough room in inventory.", 2.0f);
                return;
            }
            Timing.RunCoroutine(Skinning_Sequence());
        }
        private IEnumerator<float> Skinning_Sequence()
        {
            // Control is taken and every freeze event raised before the animation, and the same
            // set of freezes is lifted again at the end.
            _controller.TakeControl(this);
            EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
            EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));
            EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
            EventManager.RaiseEvent(new FreezeMovementEvent(true));
            EventManager.RaiseEvent(new FreezeCameraEvent(true));
            // We disable the mouse cursor because of a bug with CrossFade.
            Cursor.visible = false;
            EventManager.RaiseEvent(new ClearUIEvent());
            GameObject knife = _itemProxies.GetProxy(InteractiveObjectType.TOOLS_REFINED_KNIFE);
            knife.SetActive(true);
            Singleton<Player_Character>.Instance.HideCurrentItem();
            EventManager.RaiseEvent(new PlayAudioEvent(_skinningAudioClip));
            Singleton<Player_Character>.Instance.AnimatorController.CrossFade("SKINNING_PRIMARY", 0.1f, -1, 0.0f);
            // Timeline: blood appears at 0.33 s, the knife prop is swapped for the meat prop at
            // 3.0 s, and the meat is granted at 4.2 s.
            yield return Timing.WaitForSeconds(0.33f);
            GameObject blood = Instantiate(_bloodPrefab);
            // Passing false keeps the local transform, and the zeroed local position puts the
            // blood at the blood parent's origin.
            blood.transform.SetParent(_bloodParent, false);
            blood.transform.localPosition = Vector3.zero;
            yield return Timing.WaitForSeconds(2.67f);
            knife.SetActive(false);
            GameObject meat = _itemProxies.GetProxy(InteractiveObjectType.FOOD_MEAT_SMALL);
            meat.SetActive(true);
            yield return Timing.WaitForSeconds(1.20f);
            meat.SetActive(false);
            Skin(_skinnable, true);
            blood = null;
            meat = null;
            // Clearing the target means the next skinning needs a fresh interaction to choose one.
            _skinnable = null;
            EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
            EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));
            EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
            EventManager.RaiseEvent(new FreezeMovementEvent(false));
            EventManager.RaiseEvent(new FreezeCameraEvent(false));
            Singleton<Player_Character>.Instance.ShowCurrentItem();
            // Input control is returned only after the freezes are lifted.
            _controller.ReleaseControl();
            _raycaster.Reset();
        }
        private void Skin(ISkinnable skinnable, bool succeeded)
        {
            if (succeeded)
            {
                skinnable.Skinned++;
                CreateMeat(skinnable);
                // Example: with Quantity 3, the third successful skin reaches Skinned 3 and the
                // carcass disintegrates.
                if (skinnable.Skinned >= skinnable.Quantity)
                {
                    skinnable.Disintegrate();
                }
            }
            else
            {
                _skinnable.FailedAttempts++;
                // After the third failed attempt the target disintegrates.
                if (_skinnable.FailedAttempts >= 3)
                {
                    CreateScraps();
                    _skinnable.Disintegrate();
                }
            }
            PlayAudio(succeeded);
        }
        private void PlayAudio(bool succeeded)
        {
            // Feedback sounds play only below skinning level 3 and use a random clip. Random.Range
            // with ints excludes the upper bound, so every index is reachable.
            if (Skills.GetSkillLevel(SkillCategoryType.Skinning) < 3)
            {
                if (succeeded)
                {
                    AudioClip clip = _successAudioClips[Random.Range(0, _successAudioClips.Length)];
                    EventManager.RaiseEvent(new PlayAudioEvent(clip));
                }
                else
                {
                    AudioClip clip = _failureAudioClips[Random.Range(0, _failureAudioClips.Length)];
                    EventManager.RaiseEvent(new PlayAudioEvent(clip));
                }
            }
        }
        private void CreateScraps()
        {
        }
        private void CreateMeat(ISkinnable skinnable)
        {
            InteractiveObject prefab = GetMeatPrefab(skinnable.MeatType);
            InteractiveObject meat = Instantiate(prefab);
            Holder.Instance.Storage.Push(meat);
        }
        /// <summary>
        /// Maps the meat size to its prefab; any other value gives null.
        /// </summary>
        private InteractiveObject GetMeatPrefab(SkinningMeatType meatType)
        {
            switch (meatType)
            {
                case SkinningMeatType.Small:
                    return _smallMeatPrefab;
                case SkinningMeatType.Medium:
                    return _mediumMeatPrefab;
                case SkinningMeatType.Large:
                    return _largeMeatPrefab;
                default:
                    return null;
            }
        }
    }
}
