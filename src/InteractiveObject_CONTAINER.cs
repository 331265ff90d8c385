/*
 * A world container with doors, a loot spawner and open and close sounds, exposed through
 * IContainer properties. Interacting with it, bare-handed or with any object, calls Open. Save
 * stores whether it has been opened before and whether it is open, and Load restores the first
 * flag and calls Open again if it was open.
 */
using Prinelix.Crafting;
using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// See IDoor and IContainer for detailed functionality.
/// </summary>
public class InteractiveObject_CONTAINER : InteractiveObject, IContainer
{
    [SerializeField]
    private Door[] _doors;
    [SerializeField]
    private LootContainer _objectSpawner;
    [SerializeField]
    private AudioClip _openSound;
    [SerializeField]
    private AudioClip _closeSound;

    /// <summary>
    /// Persisted, so a reloaded container remembers whether it has been opened before.
    /// </summary>
    bool _firstOpen = true;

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
    public bool IsOpened
    {
        get;
        set;
    }
    public bool IsOpening
    {
        get;
        set;
    }

    public override bool Interact()
    {
        this.Open();
        return true;
    }

    public override bool InteractWithObject(IBase obj)
    {
        return Interact();
    }

    #region CRAFTING
    public override JObject Save()
    {
        JObject jData = base.Save();
        jData.AddField("firstOpen", FirstOpen.Serialize());
        jData.AddField("opened", IsOpened.Serialize());
        return jData;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        // Both fields are read without checking that they exist, so the saved data must contain
        // them.
        bool firstOpen = data.GetField("firstOpen").GetValue<bool>();
        _firstOpen = firstOpen;

        bool opened = data.GetField("opened").GetValue<bool>();

        // Reopens through Open instead of only setting IsOpened.
        if(opened)
        {
            this.Open();
        }
    }
    #endregion
}
