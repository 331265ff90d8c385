/*
 * Tracks the fruit hanging on a plant and regrows a full set after the growth time. Each Poll
 * compares the in-game days since the last harvest with the growth time. When that time is
 * exceeded and no fruit remains, it creates one fruit per position through the factory. Every
 * added fruit is attached and subscribed to its Pick event, and picking removes it. The harvest
 * time resets only when the last fruit is picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Crafting;
using Prinelix;
using Prinelix.Utilities;

public class PlantFruit : IPoll
{
    private readonly IFruitFactory _fruitFactory;
    private readonly PlantType _plantType;
    private readonly float _growthTime;
    private readonly Transform[] _fruitPositions;

    private List<InteractiveObject_FOOD> _fruits = new List<InteractiveObject_FOOD>();
    public IList<InteractiveObject_FOOD> Fruits { get { return _fruits; } }

    private DateTime _lastHarvestedTime = new DateTime();
    public DateTime LastHarvestedTime
    {
        get { return _lastHarvestedTime; }
        set { _lastHarvestedTime = value; }
    }

    public PlantFruit(IFruitFactory fruitFactory, PlantType plantType, Transform[] fruitPositions, float growthTime)
    {
        _fruitFactory = fruitFactory;
        _plantType = plantType;
        _fruitPositions = fruitPositions;
        _growthTime = growthTime;
    }

    public void Poll()
    {
        var daysSinceHarvest = GameTime.GetDaysSince(_lastHarvestedTime);
        if (daysSinceHarvest > _growthTime)
        {
            CreateFruit();
        }
    }

    private void CreateFruit()
    {
        // Skipped while any fruit remains, so polling past the growth time never adds a second
        // set.
        if (_fruits.Count > 0)
        {
            return;
        }

        //reset
        _fruits.Clear();

        for (int i = 0; i < _fruitPositions.Length; i++)
        {
            var fruit = _fruitFactory.CreateFruit(_plantType);
            fruit.transform.position = _fruitPositions[i].position;
            fruit.transform.rotation = _fruitPositions[i].rotation;
            var food = fruit.GetComponent<InteractiveObject_FOOD>();
            AddFruit(food);
        }
    }

    /// <summary>
    /// Each call subscribes Harvest and appends to the list, so adding the same fruit twice lists
    /// it twice.
    /// </summary>
    public void AddFruit(InteractiveObject_FOOD fruit)
    {
        fruit.Attach(true);
        fruit.Pick += Harvest;
        _fruits.Add(fruit);
    }

    /// <summary>
    /// LastHarvestedTime is left unchanged, so a cleared plant regrows on the next poll once the
    /// growth time since the last harvest has passed.
    /// </summary>
    public void ClearFruit(bool spoil = false)
    {
        for (int i = 0; i < _fruits.Count; i++)
        {
            _fruits[i].Pick -= Harvest;
            _fruits[i].Attach(false);
            if (spoil)
            {
                _fruits[i].Spoil();
            }
        }
        _fruits.Clear();
    }

    /// <summary>
    /// With three positions, the first two picks only shrink the list. The third empties it and
    /// records GameTime.Now, which starts the regrowth wait.
    /// </summary>
    private void Harvest(InteractiveObject_FOOD food)
    {
        var pickedFruit = food;
        _fruits.Remove(pickedFruit);
        if (_fruits.Count == 0)
        {
            _lastHarvestedTime = GameTime.Now;
        }
    }
}
