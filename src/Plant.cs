/*
 * Drives one plant's growth and fruiting as a Unity component, splitting the work between a growth
 * model (stages and death) and a fruit helper. Initialize must run before any other method, since
 * it builds both helpers from the same growth time. Poll advances growth on each call and polls
 * fruit only while the plant is alive. Save and Load round-trip both timestamps and the fruits'
 * reference ids as JSON.
 */
using System;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using FullInspector;
using UnityEngine;

public class Plant : BaseBehavior, IPoll {
    [SerializeField]
    private Transform[] _fruitPositions;
    [SerializeField]
    private GameObject[] _plantStages;
    [SerializeField]
    private GameObject _deadStage;
    private PlantModel _plantModel;
    private PlantFruit _plantFruit;
    private PlantType _plantType;
    private float _growthTime;

    public PlantType PlantType { get { return _plantType; } }

    public void Initialize(IFruitFactory fruitFactory, PlantType plantType, float growthTime) {
        _plantType = plantType;
        _growthTime = growthTime;

        _plantModel = new PlantModel(_plantStages, _deadStage, _growthTime);
        _plantFruit = new PlantFruit(fruitFactory, _plantType, _fruitPositions, _growthTime);
    }

    /// <summary>
    /// Restarts both timers from the current game time and revives the plant, then refreshes the
    /// visible stage to match.
    /// </summary>
    public void Reset() {
        _plantModel.StartedGrowingTime = GameTime.Now;
        _plantFruit.LastHarvestedTime = GameTime.Now;
        _plantModel.Dead = false;

        _plantModel.UpdateStage();
    }

    public void Poll() {
        _plantModel.Poll();
        if (!_plantModel.Dead) {
            _plantFruit.Poll();
        }
    }

    public void Kill() {
        _plantFruit.ClearFruit(true);
        _plantModel.Dead = true;

        _plantModel.UpdateStage();
    }

    public void Clear() {
        _plantFruit.ClearFruit(false);
    }

    public JObject Save() {
        JObject saveData = new JObject();
        saveData.AddField("StartedGrowingTime", JSerializer.Serialize(_plantModel.StartedGrowingTime));
        saveData.AddField("LastHarvestedTime", JSerializer.Serialize(_plantFruit.LastHarvestedTime));

        JObject fruits = new JObject();
        for (int i = 0; i < _plantFruit.Fruits.Count; ++i) {
            // Keys run "[0]Fruit", "[1]Fruit" and so on by list position; Load rebuilds keys with
            // this same format.
            fruits.AddField(string.Format("[{0}]Fruit", i), _plantFruit.Fruits[i].ReferenceId);
        }
        saveData.AddField("Fruits", fruits);

        return saveData;
    }

    public void Load(JObject data) {
        _plantModel.StartedGrowingTime = JSerializer.Deserialize<DateTime>(data.GetField("StartedGrowingTime"));
        _plantFruit.LastHarvestedTime = JSerializer.Deserialize<DateTime>(data.GetField("LastHarvestedTime"));

        var fruitsData = data.GetField("Fruits");
        if (fruitsData && !fruitsData.IsNull()) {
            // Fruit lookup is queued on the current loader's deferred list instead of running
            // during Load.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
                // Uses the child count, so three children read "[0]Fruit" through "[2]Fruit"; keys
                // must be contiguous from zero.
                for (int i = 0; i < fruitsData.Children.Count; ++i) {
                    var referenceId = fruitsData.GetField(string.Format("[{0}]Fruit", i)).GetValue<string>();
                    InteractiveObject_FOOD fruit = referenceId.FindObjectByReferenceIdOfType<InteractiveObject_FOOD>();
                    _plantFruit.AddFruit(fruit);
                }
            });
        }
    }
}
