/*
 * Edible item with servings, calories, hydration, spoilage and an attached state such as fruit on
 * a tree. Awake works out per-serving values and records the original servings, the name and the
 * pick time. Use eats one serving, picking a vomit chance from cooking, smoking, poison and
 * spoilage. Spoilage is checked when the item is selected, held, named or used, and after one game
 * day past TimePicked the item is marked spoiled. Attach switches between a fixed attached object
 * and a loose physics object. Save and Load persist this state, cooking and smoking, and reattach
 * the item to a palm.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A item that is food
/// </summary>
public class InteractiveObject_FOOD : InteractiveObject, ISmokable
{
	[SerializeField]
	private bool _destroyOnEmptyServings = true;

    protected const float DAYS_TO_SPOIL   = 1;
    protected const float DAYS_TO_DESTROY = 5;

	[SerializeField]
	private int _calories = 0;
	[SerializeField]
	private int _hydration = 0;
	/// <summary>
	/// Inspector value. Awake copies it into _originalServings before any serving is eaten.
	/// </summary>
	[SerializeField]
	private int _servings = 0;
	private int _originalServings;
	/// <summary>
	/// Replaced in Awake by an integer split when totals and servings are positive. For example,
	/// 250 calories over 3 servings gives 83 each, and the remainder is lost.
	/// </summary>
	[SerializeField]
	private int _caloriesPerServe = 0;
	[SerializeField]
	private int _hydrationPerServe = 0;
	[SerializeField]
	private AudioClip _pickSound;
	[SerializeField]
	private float _vomitChance = 0;
	[SerializeField]
	private bool _isPoisonous = false;
	[SerializeField]
	private bool _isAttached = false;

	/// <summary>
	/// Reset to the current game time in Awake, on detaching, in Kill, and during Load.
	/// </summary>
	private DateTime _timePicked = DateTime.MinValue;

	[SerializeField]
	private bool _spoiled = false;
	[SerializeField]
	private bool _spoilable = false;

	public int Calories
	{
		get{ return _calories;}
		set{ _calories = value;}
	}
	public int Hydration
	{
		get{ return _hydration;}
		set{_hydration = value;}
	}
	public int Servings
	{
		get{ return _servings;}
		set{ _servings = value;}
	}
    public int OriginalServings
    {
        get { return _originalServings; }
    }
    public int HydrationPerServe
    {
        get { return _hydrationPerServe; }
    }
	public AudioClip PickSound
	{
		get {return _pickSound;}
		set {_pickSound = value;}
	}
	public bool IsAttached
	{
		get {return _isAttached;}
		set {_isAttached = value;}
	}

    public DateTime TimePicked
    {
        get { return _timePicked; }
        set { _timePicked = value; }
    }

	public event FoodEventHandler Pick;
	
	protected virtual void OnPick(InteractiveObject_FOOD food)
	{
		if(null != Pick) { Pick(food); }
	} 
    public Cooking Cooking
    {
        get;
        set;
    }

    public Smoking Smoking
    {
        get;
        set;
    }

    public bool Spoiled
    {
        get { return _spoiled; }
    }

    public bool Spoilable
    {
        get { return _spoilable; }
        set { _spoilable = value; }
    }

    public string OriginalDisplayName
    {
        get;
        set;
    }

    public override string GetDisplayName()
    {
        CheckSpoiled();
        return base.GetDisplayName();
    }

    protected override void Awake()
    {
        base.Awake();

        if (_calories > 0 && _servings > 0)
        {
            _caloriesPerServe = _calories / _servings; 
        }

        if (_hydration > 0 && _servings > 0)
        {
            _hydrationPerServe = _hydration / _servings;
        }

        _originalServings = _servings;

        OriginalDisplayName = DisplayName;

        var selectEvent = new UnityEvent();
        selectEvent.AddListener(Selecting_Selected);
        Selecting?.OnSelected.Add(selectEvent);
        _timePicked = GameTime.Now;
    }

    private void Selecting_Selected()
    {
        CheckSpoiled();

        // When empty and kept rather than destroyed, the item shows EmptyDisplayName.
        if (Servings > 0)
        {
            Selecting.DisplayName = OriginalDisplayName;
            DisplayName = OriginalDisplayName;
        }
        else if(!_destroyOnEmptyServings)
        {
            Selecting.DisplayName = EmptyDisplayName;
            DisplayName = EmptyDisplayName;
        }
    }

    public override void Hold(bool holding)
    {
        if (holding)
        {
            CheckSpoiled();
        }
        base.Hold(holding);
    }

    public override bool Interact()
    {
        // Only attached food responds. Holder_Pickup runs as the pickup callback to detach the
        // item and play its sound.
        if(_isAttached && FISingleton<Holder>.Instance.Pickup(this, Holder_Pickup))
        {
            return true;
        }

        return false;
    }
    private void Holder_Pickup()
    {
        Attach(false);

        if (_pickSound)
        {
            AudioManager.Instance.PlaySound(_pickSound);
        }
    }
    protected virtual void CheckSpoiled()
    {
        // Attached food never spoils. Its clock effectively starts when it is detached.
        if (_isAttached)
        {
            return;
        }

        if (_spoilable && !_spoiled)
        {
            float daysSince = GameTime.GetDaysSince(_timePicked);
            // Strictly more than one game day.
            if (daysSince > DAYS_TO_SPOIL)
            {
                Spoil();
            }
        }
    }
    public void Spoil()
    {
        // Adds the prefix each time it runs. CheckSpoiled only calls it while the item is not yet
        // spoiled.
        OriginalDisplayName = "Spoiled " + OriginalDisplayName;
        _spoiled = true;
    }
    
	public override bool ValidatePrimary(IBase obj)
	{
        if(_servings > 0)
        {
            return base.ValidatePrimary(obj);
        }

        return false;
	}
	public override void Use()
	{
		if(_servings > 0)
		{
            CheckSpoiled();

            // The order matters. Cooking progress replaces the base chance, smoking sets it to 0,
            // and poison or spoilage forces 100 last. So smoked but spoiled food still gives 100.
            float vomitChance = _vomitChance;
            
            if(Cooking)
            {
                vomitChance = Cooking.GetCookingProgress();
            }

            if(Smoking && Smoking.Smoked)
            {
                vomitChance = 0;
            }
            if (_isPoisonous || _spoiled)
            {
                vomitChance = 100;
            }
            if (_isPoisonous)
            {
                PlayerStatistics.Instance.ApplyStatusEffect(StatusEffect.POISON);
            }

            PlayerStatistics.Instance.Eat(Mathf.Max(0, _caloriesPerServe), Mathf.Max(0, _hydrationPerServe), vomitChance);


			_servings--;
			// Servings were positive before the decrement, so an empty item lands on exactly 0.
			if(_servings == 0 && _destroyOnEmptyServings)
			{
                FISingleton<Holder>.Instance.ReleaseAndDestroy(this);
			}
		}
	}
	/// <summary>
	/// Sets the time picked.
	/// </summary>
	public virtual void Kill()
	{
		_timePicked = GameTime.Now;
	}
	/// <summary>
	/// Called when the object is attached or detached, e.g. from a palm tree.
	/// </summary>
	public virtual void Attach(bool attached)
	{
		_isAttached = attached;
		
		if(_isAttached)
		{
			// Attached: interactive so Interact can pick it, but not draggable or pick-up-able,
			// with kinematic physics.
			IsInteractive = true;
			CanDrag = false;
			CanPickUp = false;
			GetComponent<Rigidbody>().isKinematic = true;
		}
		else
		{
			// Detached: damageable and draggable, and physics turns on only when the item is not
			// in the holder's storage. It also restarts the pick time and raises Pick.
			IsDamageable = true;
			IsInteractive = false;
            CanDrag = true;
            CanPickUp = true;
            Parent();
            if (!FISingleton<Holder>.Instance.Storage.Has(this))
            {
                GetComponent<Rigidbody>().isKinematic = false;
            }
            _timePicked = GameTime.Now;
			OnPick(this);
		}
	}
    public override void Damage(float damage)
    {
        // Hitting attached food knocks it loose instead of damaging it.
        if (_isAttached)
        {
            Attach(false);
            AudioManager.Instance.PlaySound(_pickSound);
        }
        else
        {
            base.Damage(damage);
        }
    }
	void OnDestroy()
	{
		Pick = null;
	}

    public override void ForceCollision(float force)
    {
        if (_isAttached)
        {
            // A force over 3 knocks attached food loose. Loose food receives the square root of
            // the force, so 16 becomes 4.
            if(force > 3)
            {
                Attach(false);
                AudioManager.Instance.PlaySound(_pickSound);
            }
        }
        else
        {
            base.ForceCollision(Mathf.Sqrt(force));
        }
    }

    public override GameObject CreateSplitPrefab(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject newObject = Instantiate(prefab, position, rotation) as GameObject;
        var item_food = newObject.GetComponent<InteractiveObject_FOOD>();

        // The piece inherits spoilage and pick time only when the new piece is spoilable and this
        // one is spoiled.
        if(item_food.Spoilable && Spoiled)
        {
            item_food.TimePicked = _timePicked;
            item_food.Spoil();
        }
    
        return newObject;
    }

    public override JObject Save()
    {
        JObject jData = base.Save();
        jData.AddField("servings", JSerializer.Serialize(_servings));
        jData.AddField("isAttached", JSerializer.Serialize(_isAttached));
        jData.AddField("TimePicked", JSerializer.Serialize(_timePicked));
        jData.AddField("Spoilable", JSerializer.Serialize(_spoilable));
        jData.AddField("Spoiled", JSerializer.Serialize(_spoiled));

        if(Cooking)
        {
            var cookingData = Cooking.Save();
            jData.AddField("Cooking", cookingData);
        }

        if(Smoking)
        {
            var smokingData = Smoking.Save();
            jData.AddField("Smoking", smokingData);
        }

        return jData;
    }

    public override void Load(JObject data)
    {
        bool isAttached = data.GetField("isAttached").GetValue<bool>();

        // Runs before TimePicked is read, because Attach(false) resets the pick time to now and
        // raises Pick. The saved time then overwrites it.
        Attach(isAttached);

        var spoilable = data.GetField("Spoilable");
        if(spoilable)
        {
            _spoilable = spoilable.GetValue<bool>();
        }

        var timePicked = data.GetField("TimePicked");
        if(timePicked)
        {
            _timePicked = timePicked.Deserialize<DateTime>();
            CheckSpoiled();
            // Food spoiled more than five game days ago is destroyed once deferred loading runs,
            // unless it has been picked up by then.
            if (_spoiled && GameTime.GetDaysSince(_timePicked) > DAYS_TO_DESTROY)
            {
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    if (!IsPickedUp)
                    {
                        BravaNia.Destroy(gameObject);
                    }
                });
            }
        }

        base.Load(data);
        int servings = data.GetField("servings").GetValue<int>();
        _servings = servings;

        var spoiledData = data.GetField("Spoiled");
        if(spoiledData)
        {
            bool spoiled = spoiledData.GetValue<bool>();

            // Without a Spoiled field, the pick time restarts at now, replacing any time read
            // above.
            if(spoiled)
            {
                Spoil();
            }
        }
        else
        {
            _timePicked = GameTime.Now;
        }

        var tree = data.GetField("tree");

        // Finds the palm by its saved reference id and hangs this fruit back on it, logging an
        // error if no palm matches.
        if(tree)
        {
            var palm = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_PALM>(tree.GetValue<string>());
            if(palm)
            {
                palm.AttachFruit(this);
            }
            else
            {
                Debug.LogError("InteractiveObject_FOOD::Load:: Error finding tree.");
            }
        }

        if (Cooking)
        {
            var cookingData = data.GetField("Cooking");
            Cooking.Load(cookingData);
        }

        if(Smoking)
        {
            var smokingData = data.GetField("Smoking");
            if(smokingData)
            {
                Smoking.Load(smokingData);
            }
        }
    }
}
