/*
 * Runs a palm tree that carries fruit until it is felled, then replaces itself with a chain of
 * physics log segments. On a fresh start it spawns fruit from a spawner prefab and tracks it
 * through AttachFruit, the Pick event and Fruit_Pick, so only fruit still on the tree is saved,
 * reattached by reference id on load, or knocked loose. Damage is ignored while the player uses a
 * ladder and otherwise chips and shifts the trunk. Destroy is routed to Lop, which releases the
 * fruit, builds the segments, joins them bottom to top and pushes the top one along the player's
 * facing.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObject_PALM : InteractiveObject
{
    /// <summary>
    /// Number of stacked segments from base to top; it sets the fruit height, the top segment's
    /// height and how many middle segments GenerateTreeSegments builds.
    /// </summary>
    [SerializeField] private int _treeNumber = 1;
    /// <summary>
    /// Vertical spacing between stacked segments in local units.
    /// </summary>
    private const float SEGMENT_OFFSET = 2.03f;
    [SerializeField] private Transform _treeTrunk;
    [SerializeField] private InteractiveObject_FOOD _fruit;
    [SerializeField] private GameObject _fruitSpawnerPrefab;
    /// <summary>
    /// Filled by GenerateTreeSegments in bottom-to-top order with the top piece last; Lop relies on
    /// this order when it joins neighbours.
    /// </summary>
    private List<InteractiveObject_PALM_LOG> _segments = new List<InteractiveObject_PALM_LOG>();
    [SerializeField] private GameObject _stump;
    [SerializeField] private GameObject _landingSpot;
    [SerializeField] private AudioClip _fallAudio;
    /// <summary>
    /// Only fruit still hanging on the tree; picked fruit is removed by Fruit_Pick, so Save and
    /// DetachFruit only see what remains.
    /// </summary>
    private List<InteractiveObject_FOOD> _fruits = new List<InteractiveObject_FOOD>();   

    protected override void Start()
    {
        base.Start();
        // No fruit will be generated while loading.
        if (LevelLoader.IsLoading)
        {
            return;
        }

        // Fruit of a loaded tree is reattached by Load instead.
        GenerateFruit();
    }

    private void GenerateTreeSegments()
    {
        // Lowest segment thats apart of the trunk
        float firstSegmentHight = 1.638f;
        // Each piece is briefly parented to the tree so the local offset and rotation are applied
        // in the tree's space, then unparented and handed to the save container through
        // TransformParent and Parent().
        Vector3 offset = new Vector3(_treeTrunk.localPosition.x, firstSegmentHight, _treeTrunk.localPosition.z);
        InteractiveObject_PALM_LOG segment;
        segment = Instantiate(Singleton<TreeManager>.Instance.TreeSegments[0]);
        segment.transform.rotation = transform.rotation;
        segment.transform.parent = transform;
        segment.transform.localPosition = offset;
        segment.transform.parent = null;
        segment.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
        segment.Parent();
        _segments.Add(segment);
        // these will be generated only if the trees set number is above 1
        if (_treeNumber != 1)
        {
            // Middle segments start one spacing above the base piece; for _treeNumber 3 they sit
            // at y 3.668 and 5.698, and the top goes to 1.65 + 2.03 * 3 = 7.74.
            offset = new Vector3(_treeTrunk.localPosition.x, firstSegmentHight + SEGMENT_OFFSET, _treeTrunk.localPosition.z);
            int treeSegmentIndex = 1;
            // The first middle segment uses TreeSegments[1], except for tree number 2 where it
            // uses [2]; each later one uses [2]. For _treeNumber 3 the indices are 1 then 2.
            if (_treeNumber == 2)
            {
                treeSegmentIndex = 2;
            }
            for (int i = 1; i < _treeNumber; i++)
            {
                segment = Instantiate(Singleton<TreeManager>.Instance.TreeSegments[treeSegmentIndex]);
                segment.transform.rotation = transform.rotation;
                segment.transform.parent = transform;
                segment.transform.localPosition = offset;
                segment.transform.parent = null;
                segment.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
                segment.Parent();
                _segments.Add(segment);
                offset += new Vector3(0, SEGMENT_OFFSET, 0);
                treeSegmentIndex = 2;
                if (_treeNumber == 4 && i == 3)
                {
                    treeSegmentIndex = 1;
                }
            }
        }
        //Top will always be generated.
        InteractiveObject_PALM_LOG segmentTop;
        // With _treeNumber n of 1 or more, the list ends with n + 1 pieces: the base, n - 1 middle
        // segments and this top.
        segmentTop = Instantiate(Singleton<TreeManager>.Instance.TreeTopSegement);
        segmentTop.transform.rotation = transform.rotation;
        segmentTop.transform.parent = transform;
        segmentTop.transform.localPosition = new Vector3(0, 1.65f + SEGMENT_OFFSET * _treeNumber, 0);
        segmentTop.transform.parent = null;
        segmentTop.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
        segmentTop.Parent();
        _segments.Add(segmentTop);
    }

    private void GenerateFruit()
    {
        //place the spawn point pointa where the fruit generated will spwan
        Vector3 offset = new Vector3(0, 1.00f + SEGMENT_OFFSET * _treeNumber, 0);
        GameObject fruitSpawner;
        fruitSpawner = Instantiate(_fruitSpawnerPrefab);
        fruitSpawner.transform.parent = transform;
        fruitSpawner.transform.localPosition = offset;
        //the amount of fruit generated (min amount is 1 can be changed but there is a lot of fruit
        //and would be confusing touvch resources if theres more than 1 accesible per plant
        int fruitAmount = Mathf.Max(1,UnityEngine.Random.Range(0, fruitSpawner.transform.childCount ));
        fruitAmount = Mathf.Min(fruitSpawner.transform.childCount, fruitAmount);

        for (int i = 0; i < fruitAmount; i++)
        {
            InteractiveObject_FOOD fruit;
            fruit = Instantiate(_fruit);
            Transform fruitSpawnPoint = fruitSpawner.transform.GetChild(i);
            fruit.transform.position = fruitSpawnPoint.position;
            fruit.transform.rotation = fruitSpawnPoint.rotation;
            fruit.transform.parent = null;
            fruit.TransformParent = Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
            fruit.Parent();
            AttachFruit(fruit);
        }
        
        // The spawner only supplies positions and is removed once the fruit is placed.
        fruitSpawner.Destroy();
    }

    public override void Damage(float damage)
    {
        // Both ladder checks must pass before any damage, particles or trunk movement happen.
        if (!Singleton<PlayerMovement>.Instance.isClimbingLadder)
        {
            if (Singleton<PlayerMovement>.Instance.activeLadder == null)
            {
                base.Damage(damage);
                ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.woodChips, transform.position + transform.up * 0.5f, new Vector3());

                //lower tree by the percentage of hp remianing
                Vector3 lowerTrunkBy = new Vector3(0, 0.15f / (OriginalHealthPoints / damage), 0);
                _treeTrunk.localPosition += lowerTrunkBy;
            }
        }
    }

    public override void Destroy()
    {
        // Felling replaces the base destruction; the tree object itself is removed at the end of
        // Lop.
        Lop();
    }

    private void Lop()
    {
        // The standing tree's collider is turned off before the segments appear in the same space.
        GetComponent<BoxCollider>().enabled = false;

        // Fruit is released first so it falls with its own push and stops listening for Pick.
        DetachFruit();
        GenerateTreeSegments();

        int end = 0;
        // Each segment except the top gets an unbreakable FixedJoint to the one above and keeps it
        // as its own joint, with links set both ways; the top's below link is set after the loop
        // from end = Count - 1.
        for (int i = 0; i < _segments.Count - 1; i++)
        {
            InteractiveObject_PALM_LOG seg = _segments[i];
            FixedJoint fixedJoint = _segments[i].gameObject.AddComponent<FixedJoint>();
            InteractiveObject_PALM_LOG connectedLog = _segments[i + 1];
            seg.ConnectedAboveLog = connectedLog;
            if (i > 0)
            {
                InteractiveObject_PALM_LOG belowLog = _segments[i - 1];
                seg.ConnectedBelowLog = belowLog;
            }
            fixedJoint.connectedBody = connectedLog.rigidbody;
            fixedJoint.breakForce = Mathf.Infinity;
            fixedJoint.breakTorque = Mathf.Infinity;
            seg.FixedJoint = fixedJoint;
            seg.ConnectedAboveLog = connectedLog;
            end = i + 1;
        }
        if (end > 0)
        {
            InteractiveObject_PALM_LOG seg = _segments[end - 1];
            _segments[end].ConnectedBelowLog = seg;
        }

       // The list holds at least two pieces, so 20 / Count is at most 10 and the impulse works out
       // to 10.
       float fellForce = Mathf.Max(10f, 20f / _segments.Count);
        
        //Move it in the direction of YOUUUUUUUUUUU
        _segments[_segments.Count - 1].rigidbody.AddForce(Singleton<PlayerMovement>.Instance.transform.forward * fellForce,ForceMode.Impulse);
        // The stump moves to the tree's parent so it is not destroyed with the tree;
        // DetachChildren frees the remaining children the same way.
        _stump.transform.parent = transform.parent;
        transform.CheckForProjectilesInChildren();
        transform.DetachChildren();
        Singleton<AudioManager>.Instance.PlaySound(_fallAudio, 1, true);
        _landingSpot.Destroy();
        _treeTrunk.gameObject.Destroy();
        gameObject.Destroy();
    }

    public void AttachFruit(InteractiveObject_FOOD fruit)
    {
        fruit.Attach(true);
        // Subscribing lets a pick remove the fruit from _fruits through Fruit_Pick.
        fruit.Pick += Fruit_Pick;
        _fruits.Add(fruit);
    }

    private void DetachFruit()
    {
        for (int i = 0; i < _fruits.Count; i++)
        {
            var fruit = _fruits[i];
            fruit.Pick -= Fruit_Pick;

            fruit.Attach(false);
            // Each released fruit gets a velocity change of 4 along the player's facing so it
            // falls away from the trunk.
            fruit.rigidbody.AddForce(Singleton<PlayerMovement>.Instance.transform.forward * 4, ForceMode.VelocityChange);

        }
        _fruits.Clear();
    }

    private void Fruit_Pick(InteractiveObject_FOOD fruit)
    {
        _fruits.Remove(fruit);
        // Unsubscribing keeps a later pick of the same fruit from calling back into this tree.
        fruit.Pick -= Fruit_Pick;
    }

    public override JObject Save()
    {
        var data = base.Save();
        // The Fruits field is written only when fruit remains, keyed [0]Fruit, [1]Fruit and so on
        // with each ReferenceId; Load reads the children in order and ignores the keys.
        if (_fruits.Count > 0)
        {
            var fields = new JObject();
            for (int s = 0; s < _fruits.Count; s++)
            {
                fields.AddField(string.Format("[{0}]Fruit", s), _fruits[s].ReferenceId);
            }
            data.AddField("Fruits", fields);
        }
        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);
        var fruits = data.GetField("Fruits");
        if (fruits != null)
        {
            for (int i = 0; i < fruits.Children.Count; i++)
            {
                var referenceId = fruits.Children[i].GetValue<string>();
                // Lookup is deferred until the other saved objects exist; an id that no longer
                // resolves is skipped.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    var fruit = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>(referenceId);
                    if (fruit != null)
                    {
                        AttachFruit(fruit);
                    }
                });
            }
        }
    }
}
