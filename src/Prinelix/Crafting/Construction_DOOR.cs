/*
 * Makes a crafted construction act as an interactable door. It exposes its serialized door leaves,
 * sounds and loot spawner through IDoor, and it forwards each interaction to IDoorMixins.Open with
 * itself as the argument. FirstOpen, IsOpened and IsOpening are plain settable state exposed for
 * the IDoor side. For CONTAINER material, placement and removal run with the wall collider
 * switched on.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_DOOR : Constructing, IInteractable, IDoor
    {
        [SerializeField] private bool _canInteract;
        [SerializeField] private string _actionDescription;
        [SerializeField] private Door[] _doors;
        [SerializeField] private LootContainer _objectSpawner;
        [SerializeField] private AudioClip _openSound;
        [SerializeField] private AudioClip _closeSound;
        [SerializeField] private Collider _wallCollider;

        /// <summary>
        /// Starts true for a new door; in this class only the public FirstOpen setter changes it.
        /// </summary>
        private bool _firstOpen = true;

        #region Properties central
        #region IInteractable
        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }

        public string ActionDescription
        {
            get { return _actionDescription; }
        }
        #endregion

        #region IDoor
        public Door[] Doors
        {
            get { return _doors; }
        }

        public LootContainer ObjectSpawner
        {
            get { return _objectSpawner; }
        }

        public AudioClip OpenSound
        {
            get { return _openSound; }
        }

        public AudioClip CloseSound
        {
            get { return _closeSound; }
        }

        public bool FirstOpen
        {
            get { return _firstOpen; }
            set { _firstOpen = value; }
        }

        public bool IsOpened { get; set; }

        public bool IsOpening { get; set; }
        #endregion
        #endregion

        public override void Place()
        {
            // For CONTAINER material the wall collider is active only while base.Place runs and is
            // switched off again afterwards; other materials leave the collider as it is.
            if (CType.MType == MaterialType.CONTAINER)
            {
                _wallCollider.enabled = true;
                base.Place();
                _wallCollider.enabled = false;
            }
            else
                base.Place();
        }

        public override void Destroy()
        {
            if (CType.MType == MaterialType.CONTAINER)
            {
                // Unlike Place, this leaves the wall collider enabled after base.Destroy returns.
                _wallCollider.enabled = true;
                base.Destroy();
            }
            else
                base.Destroy();
        }

        #region IInteractable
        public bool Interact()
        {
            // Interact reports success whatever the open call does.
            IDoorMixins.Open(this);
            return true;
        }
        #endregion

        public bool InteractWithObject(IBase obj)
        {
            // The passed object is ignored, so interacting with any object is the same as a plain
            // interaction.
            return Interact();
        }
    }
}
