/*
 * Registry of landing spots that birds query for a perch. FindLandingSpot returns the nearest
 * unoccupied spot of the species within maxDistance that passes the optional predicate, or null.
 */
using System;
using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    public class LandingSpotController : Singleton<LandingSpotController>
    {
        private List<LandingSpot> _landingSpots = new List<LandingSpot>(100);
        public void AddLandingSpot(LandingSpot landingSpot)
        {
            _landingSpots.Add(landingSpot);
        }
        public void RemoveLandingSpot(LandingSpot landingSpot)
        {
            _landingSpots.Remove(landingSpot);
        }
        public LandingSpot FindLandingSpot(FlockSpecies species, Vector3 position, float maxDistance, Predicate<LandingSpot> predicate)
        {
            // Shuffling first lets equally distant spots be chosen in varying order, since only a
            // strictly closer spot replaces the current pick.
            _landingSpots.Shuffle();
            LandingSpot result = null;
            // The limit stays in the squared units of sqrMagnitude. With maxDistance 10 the limit
            // is 100; a spot 6 away gives 36 and becomes the new limit, and a spot exactly 10 away
            // is rejected.
            float distance = maxDistance.Sqr();
            for (int i = 0; i < _landingSpots.Count; ++i)
            {
                if (_landingSpots[i].Species != species ||
                    _landingSpots[i].Occupied) continue;
                if (predicate != null && !predicate(_landingSpots[i])) continue;
                float d = (_landingSpots[i].transform.position - position).sqrMagnitude;
                if (d < distance)
                {
                    result = _landingSpots[i];
                    distance = d;
                }
            }
            return result;
        }
    }
}
