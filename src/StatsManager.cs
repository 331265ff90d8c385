/*
 * Holds the player's running game statistics in serialized fields behind public get/set
 * properties, and persists them through ISaveable. Save writes each of the sixteen values into one
 * JSON object under a key equal to its property name. Load reads them back under the same keys and
 * with the same types, and changes nothing when given null or a JSON null. Start also schedules
 * CheckStats every 5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinelix.Serialization.Json;

public class StatsManager : Singleton<StatsManager>, ISaveable
{
    /// <summary>
    /// No property here checks its value, so negative or overflowing counts are stored as given.
    /// </summary>
    [SerializeField] private int _statDays;
    public int statDays
    {
        get { return _statDays; }
        set { _statDays = value; }
    }

    /// <summary>
    /// Saved and loaded under the key RainyDays, unlike the stat-prefixed keys of the others.
    /// </summary>
    [SerializeField] private int _rainyDays;
    public int RainyDays
    {
        get { return _rainyDays; }
        set { _rainyDays = value; }
    }

    [SerializeField] private int _statCrafted;
    public int statCrafted
    {
        get { return _statCrafted; }
        set { _statCrafted = value; }
    }

    [SerializeField] private int _statBuild;
    public int statBuild
    {
        get { return _statBuild; }
        set { _statBuild = value; }
    }

    /// <summary>
    /// Calories, hydration and the walked, swam and underwater distances are floats; every other
    /// stat is an int.
    /// </summary>
    [SerializeField] private float _statCalories;
    public float statCalories
    {
        get { return _statCalories; }
        set { _statCalories = value; }
    }

    [SerializeField] private float _statHydration;
    public float statHydration
    {
        get { return _statHydration; }
        set { _statHydration = value; }
    }

    [SerializeField] private int _statVomit;
    public int statVomit
    {
        get { return _statVomit; }
        set { _statVomit = value; }
    }

    /// <summary>
    /// Accumulates as a float, so very large totals lose fractional precision.
    /// </summary>
    [SerializeField] private float _statWalked;
    public float statWalked
    {
        get { return _statWalked; }
        set { _statWalked = value; }
    }

    [SerializeField] private float _statSwam;
    public float statSwam
    {
        get { return _statSwam; }
        set { _statSwam = value; }
    }

    [SerializeField] private float _statUnderwater;
    public float statUnderwater
    {
        get { return _statUnderwater; }
        set { _statUnderwater = value; }
    }

    [SerializeField] private int _statTree;
    public int statTree
    {
        get { return _statTree; }
        set { _statTree = value; }
    }

    [SerializeField] private int _statContainer;
    public int statContainer
    {
        get { return _statContainer; }
        set { _statContainer = value; }
    }

    [SerializeField] private int _statCrab;
    public int statCrab
    {
        get { return _statCrab; }
        set { _statCrab = value; }
    }

    [SerializeField] private int _statFish;
    public int statFish
    {
        get { return _statFish; }
        set { _statFish = value; }
    }

    [SerializeField] private int _statShark;
    public int statShark
    {
        get { return _statShark; }
        set { _statShark = value; }
    }

    [SerializeField] private int _statSharkAttack;
    public int statSharkAttack
    {
        get { return _statSharkAttack; }
        set { _statSharkAttack = value; }
    }

    private void Start()
    {
        // First call after 5 seconds, then every 5 seconds; the method is found by its name
        // string, so renaming CheckStats without updating the string stops the calls.
        InvokeRepeating("CheckStats", 5f, 5f);
    }

    /// <summary>
    /// Runs on the InvokeRepeating schedule but currently changes nothing.
    /// </summary>
    private void CheckStats()
    {
    }

    public JObject Save()
    {
        // Each value goes through JSerializer.Serialize before being added, and Load reads it back
        // with GetValue of the matching type.
        JObject data = new JObject();

        // Each key must match the one Load reads below; adding a stat means adding it in both
        // methods.
        data.AddField("statDays", JSerializer.Serialize(_statDays));
        data.AddField("RainyDays", JSerializer.Serialize(_rainyDays));
        data.AddField("statCrafted", JSerializer.Serialize(_statCrafted));
        data.AddField("statBuild", JSerializer.Serialize(_statBuild));
        data.AddField("statCalories", JSerializer.Serialize(_statCalories));
        data.AddField("statHydration", JSerializer.Serialize(_statHydration));
        data.AddField("statVomit", JSerializer.Serialize(_statVomit));
        data.AddField("statWalked", JSerializer.Serialize(_statWalked));
        data.AddField("statSwam", JSerializer.Serialize(_statSwam));
        data.AddField("statUnderwater", JSerializer.Serialize(_statUnderwater));
        data.AddField("statTree", JSerializer.Serialize(_statTree));
        data.AddField("statContainer", JSerializer.Serialize(_statContainer));
        data.AddField("statCrab", JSerializer.Serialize(_statCrab));
        data.AddField("statFish", JSerializer.Serialize(_statFish));
        data.AddField("statShark", JSerializer.Serialize(_statShark));
        data.AddField("statSharkAttack", JSerializer.Serialize(_statSharkAttack));

        // The object holds only these sixteen fields, so nothing else in this component is
        // persisted.
        return data;
    }

    public void Load(JObject data)
    {
        // Given null or a JSON null, every stat keeps its current value instead of being reset to
        // zero.
        if (data != null && data.Type != JType.NULL)
        {
            // RainyDays is read back along with the other stats.
            _statDays = data.GetField("statDays").GetValue<int>();
            // Same key spelling as in Save, including its capital R.
            _rainyDays = data.GetField("RainyDays").GetValue<int>();
            _statCrafted = data.GetField("statCrafted").GetValue<int>();
            _statBuild = data.GetField("statBuild").GetValue<int>();
            // Read as float to mirror the float it was saved as; the int stats use GetValue of
            // int.
            _statCalories = data.GetField("statCalories").GetValue<float>();
            _statHydration = data.GetField("statHydration").GetValue<float>();
            _statVomit = data.GetField("statVomit").GetValue<int>();
            _statWalked = data.GetField("statWalked").GetValue<float>();
            _statSwam = data.GetField("statSwam").GetValue<float>();
            _statUnderwater = data.GetField("statUnderwater").GetValue<float>();
            _statTree = data.GetField("statTree").GetValue<int>();
            _statContainer = data.GetField("statContainer").GetValue<int>();
            _statCrab = data.GetField("statCrab").GetValue<int>();
            _statFish = data.GetField("statFish").GetValue<int>();
            _statShark = data.GetField("statShark").GetValue<int>();
            // Fields are read in the same order Save wrote them, though lookup is by key, not
            // position.
            _statSharkAttack = data.GetField("statSharkAttack").GetValue<int>();
        }
    }
}
