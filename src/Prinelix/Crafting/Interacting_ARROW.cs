/*
 * Projectile type that loads like any other projectile, then queues a check to run in the level
 * loader's deferred step on whether it is not picked up and sits below zero height.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Interacting_ARROW : ProjectileObject
    {
        public override void Load(JObject data)
        {
            base.Load(data);

            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    if (!IsPickedUp && transform.position.y < 0)
                    {
                    }
                }
            );
        }
    }
}
