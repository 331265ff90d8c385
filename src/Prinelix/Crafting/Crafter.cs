/*
 * Gathers crafting materials from around the player, from the inventory and from the held object.
 * It matches their crafting types against the recipe list for the current state, then runs an
 * interactive placement loop for the chosen result. Callers are expected to call
 * GetCraftingMaterials, then GetCraftingCombinations, then Construct with one of
 * AvailableCombinations. Construct reserves the matched materials and starts the
 * PlacingConstruction coroutine, which previews the object through a ghost and then either
 * confirms it, consuming pickupable materials, or cancels it. The highlight colour lives in a
 * static field shared by every instance and is pushed to global shader properties whenever the
 * state or placement validity changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Prinelix.Crafting.UI;
using Prinelix.Events;
using Prinelix.Utilities;
using FullInspector;
using Smooth.Delegates;
using Smooth.Slinq;
using UnityEngine;

namespace Prinelix.Crafting {
  public class Crafter : BaseBehavior {
    public const float MIN_DISTANCE = 0.7f;
    /// <summary>
    /// Backing store of HighlightColor; being static, every Crafter reads and writes the same
    /// value.
    /// </summary>
    public static Color CRAFTING_COLOR;

    /// <summary>
    /// Filled once in Awake with the Description attribute text of each enum value that has one;
    /// values without the attribute get no key.
    /// </summary>
    private Dictionary<InteractiveObjectType, string> _interactiveTypeDescriptionsLookup = new Dictionary<InteractiveObjectType, string>();
    private Dictionary<MaterialType, string> _materialTypeDescriptionsLookup = new Dictionary<MaterialType, string>();
    private CrafterPresenter _presenter;
    private Inventory _inventory;
    private Holder _holder;

    /// <summary>
    /// Materials reserved by Construct for the current recipe; after a confirmed placement each
    /// pickupable one is released and destroyed.
    /// </summary>
    private List<IBase> _backupCraftedMaterials = new List<IBase>(20);
    /// <summary>
    /// Candidate materials gathered by GetCraftingMaterials; cleared after a confirmed or cancelled
    /// placement, so gathering must be repeated before the next search.
    /// </summary>
    private List<IBase> _constructingObjects = new List<IBase>();
    /// <summary>
    /// Scratch list of the gathered materials' crafting types, rebuilt on each
    /// GetCraftingCombinations call.
    /// </summary>
    private List<CraftingType> _currentTypes = new List<CraftingType>();
    /// <summary>
    /// Result of GetCraftingCombinations, sorted by ascending number of required types so cheaper
    /// recipes come first.
    /// </summary>
    private List<ConstructionCombination> _availableCombinations = new List<ConstructionCombination>(10);

    [SerializeField]
    private Color _craftingHighlightColor;

    [SerializeField]
    private Color _buildingHighlightColor;

    [SerializeField]
    private Color _farmingHighlightColor;

    [SerializeField]
    private IStorage<IPickupable> _backpackStorage;

    [SerializeField]
    private IStorage<ICollectable> _pouchStorage;

    [SerializeField]
    private Projector _craftingAreaProjector;

    [SerializeField]
    private CrafterState _state = CrafterState.CRAFTING;

    /// <summary>
    /// Instance created by Construct and positioned by PlacingConstruction; CancelConstruction
    /// destroys its game object.
    /// </summary>
    private ICraftable _constructingObject;

    [SerializeField]
    private AudioClip _buildConfirmationSound;

    [SerializeField]
    private float _buildConfirmationSoundVolume = 1.0f;

    [SerializeField]
    private AudioClip _buildCancellationSound;

    [SerializeField]
    private float _buildCancellationSoundVolume = 1.0f;

    [SerializeField]
    private ParticleSystem _buildConfirmationParticles;

    [SerializeField]
    private Ghost _ghost;

    public event EmptyEventHandler StartedPlacing;
    protected virtual void OnStartedPlacing() {
      if (StartedPlacing != null) StartedPlacing();
    }

    public Color HighlightColor {
      get { return CRAFTING_COLOR; }
      set { CRAFTING_COLOR = value; }
    }

    public Color CraftingHighlightColor {
      get { return _craftingHighlightColor; }
    }

    public Color BuildingHighlightColor {
      get { return _buildingHighlightColor; }
    }

    public Color FarmingHighlightColor {
      get { return _farmingHighlightColor; }
    }

    public Dictionary<InteractiveObjectType, string> InteractiveTypeDescriptionsLookup {
      get { return _interactiveTypeDescriptionsLookup; }
    }

    public Dictionary<MaterialType, string> MaterialTypeDescriptionsLookup {
      get { return _materialTypeDescriptionsLookup; }
    }

    public CrafterState State {
      get { return _state; }
      // Assigning the current state does nothing; any real change resets the highlight colour to
      // the new state's colour.
      set {
        if (_state.Equals(value)) {
          return;
        }

        _state = value;
        ResetHighlightColor();
      }
    }

    public IList<IBase> ConstructingObjects { get { return _constructingObjects; } }
    public IList<ConstructionCombination> AvailableCombinations { get { return _availableCombinations; } }
    /// <summary>
    /// CRAFTING selects the crafting recipes; BUILDING, FARMING and any other state select the
    /// building recipes.
    /// </summary>
    public IList<ConstructionCombination> CraftingCombinations {
      get { return State == CrafterState.CRAFTING ? Prinelix.Crafting.CraftingCombinations.CraftingCombos : Prinelix.Crafting.CraftingCombinations.BuildingCombinations; }
    }

    protected override void Awake() {
      base.Awake();
      InitializeMaterialTypeDescriptionsLookup();
      InitializeInteractiveTypeDescriptionsLookup();
      // Only stores the colour in the shared static field; shader globals are not updated until
      // SetHighlightColor runs.
      HighlightColor = _craftingHighlightColor;
    }

    void Start() {
      // References are found by type at start, so GetCraftingMaterials and DestroyBackupMaterials
      // depend on Start having run with an Inventory and a Holder in the scene.
      _inventory = FindObjectOfType<Inventory>();
      _holder = FindObjectOfType<Holder>();
      _presenter = FindObjectOfType<CrafterPresenter>();
      EventManager.AddListener<CraftingStateChanged>(EventManager_CraftingStateChanged);
    }

    void OnDestroy() {
      EventManager.RemoveListener<CraftingStateChanged>(EventManager_CraftingStateChanged);
    }

    void EventManager_CraftingStateChanged(CraftingStateChanged e) {
      State = e.State;
    }

    /// <summary>
    /// Rebuilds the candidate list from three sources: objects on the interactive,
    /// small-construction and projectile layers within 10 units of this transform, the inventory's
    /// storage, and the held object if it still exists. Distinct removes repeats only from the
    /// sphere query; inventory and held items are appended without that check.
    /// </summary>
    public void GetCraftingMaterials() {
      _constructingObjects.Clear();
      _constructingObjects.AddRange(
          PrinelixPhysics
          .GetComponentsInSphere<BaseObject>(
            transform.position,
            10.0f,
            (1 << Layers.INTERACTIVE_OBJECTS) | (1 << Layers.CONSTRUCTIONS_SMALL) | (1 << Layers.PROJECTILES)
          )
          .Distinct()
          .Cast<IBase>()
      );

      _constructingObjects.AddRange(_inventory.Storage.Cast<IBase>());

      if (!_holder.CurrentObject.IsNullOrDestroyed())
        _constructingObjects.Add((IBase)_holder.CurrentObject);
    }

    /// <summary>
    /// With no gathered materials this returns early. _availableCombinations is then left empty.
    /// </summary>
    public void GetCraftingCombinations() {
      // We dont have anything to check for combinations!
      if (_constructingObjects.Count == 0) {
        _availableCombinations.Clear();
        return;
      }

      // Both lists are cleared before the search so results from the previous call never mix into
      // this one.
      _currentTypes.Clear();
      _availableCombinations.Clear();

      // Populate crafting materials for CraftingCombinations to check
      for (int i = 0; i < _constructingObjects.Count; i++) {
        _currentTypes.Add(_constructingObjects[i].CType);
      }

      // Check for combinations
      CraftingCombinations.Slinq()
        .Where((ConstructionCombination combination, List<CraftingType> currentTypes) => {
          // We dont have enough materials to craft anything in this recipe
          if (combination.Types.Count > currentTypes.Count) {
            // Quick first filter: a recipe listing more types than there are gathered materials
            // can never be met; for an extension the count includes its base type.
            return false;
          }

          // Check if we are working with the appropriate materials
          // ConstructingObject[0] is always the base of a construction

          int offset = combination.IsExtension ? 1 : 0;
          // Extensions skip Types[0], the base, which is checked separately below. The remaining
          // required types are grouped by their (IType, MType) pair, and each group needs at least
          // as many matching gathered types as it has entries. A required type with both fields
          // set matches on both; one with only MType set matches on MType; otherwise it matches on
          // IType alone. Example: a recipe listing the same pair twice, with only one matching
          // gathered material, gives 2 > 1 and is rejected. isApplicable only goes from true to
          // false, and every group is still visited.
          bool isApplicable = true;

          combination.Types
            .Slinq()
            .Skip(offset)
            .ToLookup(uniqueType => new {
              uniqueType.IType,
              uniqueType.MType
            })
            .SlinqAndDispose()
            .ForEach((uniqueType, current) => {

              // If we require more than what we have
              if (uniqueType.values.Count() > current.Where(material =>
                    uniqueType.key.MType != MaterialType.NONE && uniqueType.key.IType != InteractiveObjectType.NONE
                      ? material.IType == uniqueType.key.IType && material.MType == uniqueType.key.MType
                      : uniqueType.key.MType != MaterialType.NONE && uniqueType.key.IType == InteractiveObjectType.NONE
                        ? material.MType == uniqueType.key.MType
                        : material.IType == uniqueType.key.IType
                    ).Count()
              ) {
                isApplicable = false;
              }
            }, currentTypes);

          // If we are working with an "Extension" construction, we need
          // to make sure that someone is holding the same primary object and we have the appropriate materials
          // for this construction as well. Check the crafted object and compare it with the primary
          if (combination.IsExtension) {

            // An extension also needs some gathered type whose IType equals the base's IType;
            // MType is not compared for the base.
            return isApplicable
              ? currentTypes.Slinq().Any(c => c.IType == combination.Types[0].IType)
              : false;
          }


          // otherwise, return if this construction is applicable.
          return isApplicable;
        }, _currentTypes)
        .OrderBy(combination => combination.Types.Count) // lower requirements go first
        .ForEach((combination, constructable) => constructable.Add(combination), _availableCombinations);
    }

    /// <summary>
    /// Coroutine started by Construct. It freezes menus and game input, previews
    /// _constructingObject through the ghost each frame, and ends either by placing the object at
    /// the last accepted ghost pose or by cancelling it. Each exit raises the matching unfreeze
    /// events.
    /// </summary>
    public IEnumerator PlacingConstruction() {
      OnStartedPlacing();
      EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
      EventManager.RaiseEvent(new FreezeGameInputEvent(true));
      EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));
      EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));

      _ghost.Enable();

      // If the ghost cannot take on the object, placement is abandoned at once. CancelConstruction
      // destroys the object and plays the cancel sound, and the freezes are lifted before
      // returning.
      if (!_ghost.Initialize(_constructingObject)) {
        CancelConstruction();
        _ghost.Disable();
        EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
        EventManager.RaiseEvent(new FreezeGameInputEvent(false));
        EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
        EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));
        yield break;
      }

      // The real object is hidden while the ghost stands in for it, and is shown again only after
      // a confirmed placement.
      _constructingObject.gameObject.SetActive(false);

      Ray ray;
      Vector3 direction;
      Vector3 destination;
      Quaternion lookRotation;
      RaycastHit hit;
      bool placingPossible;
      bool breakCondition = false;
      bool isProximable;
      _isPlacing = true;

      Color before, after;

      // Runs once per frame until the player confirms a valid spot or cancels.
      while (_isPlacing) {
        ray = Cameras.Main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        // The ray starts MIN_DISTANCE in front of the camera, so placement never lands closer than
        // that.
        ray.origin = ray.origin + (ray.direction * MIN_DISTANCE);

        // A flattened copy of the view direction gives a yaw-only rotation, so looking up or down
        // does not tilt the object.
        direction = ray.direction;
        direction.y = 0;
        direction.Normalize();

        // By default the object sits at its full PlacingDistance along the view ray; a terrain hit
        // within that range pulls it back to the hit. Example: with PlacingDistance 5, a hit 3
        // units away places it at 3, and a hit 0.2 away is clamped up to 0.7.
        destination = ray.origin + (ray.direction * _constructingObject.PlacingDistance);
        lookRotation = Quaternion.LookRotation(direction);

        if(Physics.Raycast(ray, out hit, _constructingObject.PlacingDistance, 1 << Layers.TERRAIN)) {
          float placingDistance = Mathf.Clamp(
            (ray.origin - hit.point).magnitude,
            MIN_DISTANCE,
            _constructingObject.PlacingDistance
          );

          destination = ray.origin + ray.direction * placingDistance;
        }

        _ghost.transform.position = destination;
        _ghost.transform.rotation = lookRotation;
        // The object itself judges validity from the ghost's pose; a true CheckProximity means it
        // is too close to another structure.
        placingPossible = _constructingObject.Placing(_ghost.transform, ray);
        isProximable = _constructingObject.CheckProximity(_ghost.transform);

        // Ghost collision overrides whatever Placing returned.
        if (_ghost.Colliding) { // Its overkill but, better be safe than sorry
          placingPossible = false;
        }

        // Valid spots show the current state's colour and invalid ones show red, through the
        // global shader colour.
        before = _craftingHighlightColor;

        if (State == CrafterState.BUILDING)
          before = _buildingHighlightColor;
        else if (State == CrafterState.FARMING)
          before = _farmingHighlightColor;

        after = placingPossible && !isProximable ? before : Color.red;

        SetHighlightColor(after);

        // On release of UseItem the checks run in this order: too close, colliding, then otherwise
        // invalid. Only when all pass is the ghost pose stored and the loop left. A spot that is
        // both too close and colliding shows the proximity message.
        if (CInput.GetButtonUp("UseItem")) {
          if (isProximable) {
            Singleton<NotificationSystem>.Instance.KillCurrentNotification();
            Singleton<NotificationSystem>.Instance.NewNotification("I can't build here. It's too close to another structure!", 2.0f);
            EventManager.RaiseEvent(new PlayAudioEvent(_buildCancellationSound));
          } else if (_ghost.Colliding) {
            Singleton<NotificationSystem>.Instance.KillCurrentNotification();
            Singleton<NotificationSystem>.Instance.NewNotification("I can't build here. There's something in the way!", 2.0f);
            EventManager.RaiseEvent(new PlayAudioEvent(_buildCancellationSound));
          } else if (!placingPossible) {
            EventManager.RaiseEvent(new PlayAudioEvent(_buildCancellationSound));
          } else {
            pos = _ghost.transform.position;
            rot = _ghost.transform.rotation;
            _isPlacing = false;
          }
        } else if (CInput.GetButtonUp("DragObject") || Input.GetKeyUp(KeyCode.Escape)) {
          // The drag button or Escape cancels; breakCondition sends the code after the loop to
          // CancelConstruction.
          _isPlacing = false;
          breakCondition = true;
        }
        yield return null;
      }

      // After confirmation the object takes the pose saved in pos and rot, is shown and placed,
      // and its reserved pickupable materials are consumed. The gathered list is then cleared so
      // the next search starts fresh.
      if (_constructingObject != null) {
        _constructingObject.transform.position = pos;
        _constructingObject.transform.rotation = rot;
        if (breakCondition) {
          CancelConstruction();
        } else {
          ConfirmConstruction(_constructingObject.transform.position);
          _constructingObject.gameObject.SetActive(true);
          _constructingObject.Place();
          DestroyBackupMaterials();
          ResetHighlightColor();
          _constructingObjects.Clear();
        }
      }

      _ghost.Disable();

      EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
      EventManager.RaiseEvent(new FreezeGameInputEvent(false));
      EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));
      EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));
    }

    /// <summary>
    /// Ghost pose captured at the moment the player confirms, read after the loop ends.
    /// </summary>
    private Vector3 pos;
    private Quaternion rot;

    /// <summary>
    /// Loop flag for PlacingConstruction, cleared by confirmation or cancellation input.
    /// </summary>
    private bool _isPlacing = false;

    /// <summary>
    /// Reserves one gathered material for each required type, skipping the base of an extension,
    /// then instantiates the recipe's prefab and starts placement. It must follow
    /// GetCraftingMaterials, since it searches _constructingObjects.
    /// </summary>
    public void Construct(ConstructionCombination combination) {
      _backupCraftedMaterials.Clear();
      combination.Types.Slinq().Skip(combination.IsExtension ? 1 : 0).ForEach(type => {
        // Matching uses the same three rules as GetCraftingCombinations. Items already reserved
        // are passed over, so one object never fills two entries. A type with no free match is
        // skipped, and the loop goes on with the next type.
        int found = _constructingObjects.FindIndex(item => {
          if (_backupCraftedMaterials.Contains(item))
            return false;

          return type.MType != MaterialType.NONE && type.IType != InteractiveObjectType.NONE
            ? item.CType.IType == type.IType && item.CType.MType == type.MType
            : type.MType != MaterialType.NONE && type.IType == InteractiveObjectType.NONE
              ? item.CType.MType == type.MType
              : item.CType.IType == type.IType;
        });

        if (found == -1)
          return;

        var element = _constructingObjects[found];
        _backupCraftedMaterials.Add(element);
      });

      GameObject newPrefab = Instantiate(combination.Prefab);

      // The prefab must carry a BaseObject that also implements ICraftable; otherwise the copy is
      // logged and destroyed, and no placement starts.
      _constructingObject = newPrefab.GetComponent<BaseObject>() as ICraftable;

      if (_constructingObject == null) {
        Debug.LogError("Crafting:: No [Constructing] component found on [" + newPrefab.name + "]");
        BravaNia.Destroy(newPrefab.gameObject);
        return;
      }

      StartCoroutine(PlacingConstruction());
    }

    /// <summary>
    /// Destroys the instantiated object, restores the state colour and clears the gathered list, so
    /// callers must gather again before searching.
    /// </summary>
    public void CancelConstruction() {
      BravaNia.Destroy(_constructingObject.gameObject);

      ResetHighlightColor();
      _constructingObjects.Clear();

      EventManager.RaiseEvent(new PlayAudioEvent(_buildCancellationSound));
    }

    private void InitializeInteractiveTypeDescriptionsLookup() {
      // Each index from zero up to the name count is cast to the enum, and its field is looked up
      // by the name that value prints as; only the first Description attribute is kept.
      for (int i = 0; i < System.Enum.GetNames(typeof(InteractiveObjectType)).Length; ++i) {
        System.Type type = typeof(InteractiveObjectType);
        System.Reflection.FieldInfo field = type.GetField(((InteractiveObjectType)i).ToString());

        var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
        if (attributes.Length > 0) { // If we found one!
          _interactiveTypeDescriptionsLookup.Add((InteractiveObjectType)i, ((DescriptionAttribute)attributes[0]).Description);
        }
      }
    }

    private void InitializeMaterialTypeDescriptionsLookup() {
      for (int i = 0; i < System.Enum.GetNames(typeof(MaterialType)).Length; ++i) {
        System.Type type = typeof(MaterialType);
        System.Reflection.FieldInfo field = type.GetField(((MaterialType)i).ToString());

        // Indices that name no enum value give no field and are skipped.
        if (field != null) {
          var attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
          if (attributes.Length > 0) { // If we found one!
            _materialTypeDescriptionsLookup.Add((MaterialType)i, ((DescriptionAttribute)attributes[0]).Description);
          }
        }
      }
    }

    /// <summary>
    /// Stores the colour in the shared static and sends its linear-space version to both global
    /// highlight shader properties, so every material reading them changes at once.
    /// </summary>
    public void SetHighlightColor(Color color) {
      HighlightColor = color;
      Shader.SetGlobalColor("_HighlightColor", HighlightColor.linear);
      Shader.SetGlobalColor("_HighlightRimColor", HighlightColor.linear);
    }

    /// <summary>
    /// The crafting colour is the fallback for CRAFTING and for any state other than BUILDING or
    /// FARMING.
    /// </summary>
    public void ResetHighlightColor() {
      var color = _craftingHighlightColor;

      if (State == CrafterState.BUILDING)
        color = _buildingHighlightColor;
      else if (State == CrafterState.FARMING)
        color = _farmingHighlightColor;

      SetHighlightColor(color);
    }

    public void EnableProjector(bool enable) {
      _craftingAreaProjector.enabled = enable;
    }

    /// <summary>
    /// Particles are optional; without them only the confirmation sound plays.
    /// </summary>
    private void ConfirmConstruction(Vector3 position) {
      // audio confirmation
      EventManager.RaiseEvent(new PlayAudioEvent(_buildConfirmationSound));

      //Success particles
      if (_buildConfirmationParticles) {
        _buildConfirmationParticles.transform.position = position;
        _buildConfirmationParticles.Play();
      }
    }

    /// <summary>
    /// Only reserved materials that are IPickupable are released from the holder and destroyed; the
    /// others stay where they are.
    /// </summary>
    void DestroyBackupMaterials() {
      for (int i = 0; i < _backupCraftedMaterials.Count; ++i) {
        IPickupable pickupable = _backupCraftedMaterials[i] as IPickupable;

        if (pickupable != null) {
          _holder.ReleaseAndDestroy(pickupable);
        }
      }
    }
  }
}
