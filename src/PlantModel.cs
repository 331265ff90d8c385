/*
 * Shows one growth-stage object of a plant, chosen from the in-game days since growing started, or
 * the dead object when the plant is marked dead. Poll only calls UpdateStage. That method hides
 * every stage and shows the dead object on death, hides the dead object while alive, and otherwise
 * activates the stage that matches the elapsed time.
 */
using System;
using UnityEngine;
using Prinelix;

public class PlantModel : IPoll
{
    private readonly GameObject[] _plantStages;
    private readonly GameObject _deadStage;
    private readonly float _growthTime;

    private DateTime _startedGrowingTime = new DateTime();
    public DateTime StartedGrowingTime
    {
        get { return _startedGrowingTime; }
        set { _startedGrowingTime = value; }
    }

    private bool _dead;
    public bool Dead
    {
        get { return _dead; }
        set { _dead = value; }
    }

    private int _stage;

    public PlantModel(GameObject[] plantStages, GameObject deadStage, float growthTime)
    {
        _plantStages = plantStages;
        _deadStage = deadStage;
        _growthTime = growthTime;
    }

    public void Poll()
    {
        UpdateStage();
    }

    public void UpdateStage()
    {
        if (_dead)
        {
            // The stage objects are switched off only once, at the moment the dead object is first
            // shown.
            if (!_deadStage.activeSelf)
            {
                for (int i = 0; i < _plantStages.Length; i++)
                {
                    _plantStages[i].SetActive(false);
                }
                _deadStage.SetActive(true);
            }
        }
        else
        {
            if (_deadStage.activeSelf)
            {
                _deadStage.SetActive(false);
            }
        }

        if (!_dead)
        {
            var daysSinceGrowth = GameTime.GetDaysSince(_startedGrowingTime);
            // With growth time 8, three days gives (3/8)*4 = 1.5, which truncates to stage 1.
            // Eight or more days clamp to 4 and negative results clamp to 0. With fewer than five
            // stage objects, stage 4 shows none.
            _stage = Mathf.Clamp((int)((daysSinceGrowth / _growthTime) * 4), 0, 4);
            for (int i = 0; i < _plantStages.Length; i++)
            {
                _plantStages[i].SetActive(_stage == i);
            }
        }
    }
}
