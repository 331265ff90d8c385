/*
 * Serializable holder that lets an array of Transforms be assigned in the inspector as a single
 * field.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting {
    [Serializable]
    public class PlantPosition {
        public Transform[] Positions;
    }
}
