/*
 * Checks creature behaviour in a running game and in a bare scene: fish, a whale, birds and a
 * shark around a swimmer, a snake and a crab near the raft, and a land crab's flee and hide
 * states. Creatures are spawned through the testing console, and the player's health is read from
 * a private field of PlayerStatistics to measure bites. The crab test builds its own ground,
 * player and hiding spots and steps the engine by hand.
 */
using System.Linq;
using Prinelix;
using Prinelix.AI;
using Prinelix.Crafting;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CreatureTests
    {
        static PlayerMovement NewGame()
        {
            Play.NewGame("wait 1");
            return PlayerMovement.Instance;
        }

        // Spawned with the testing console in front of the player.
        static T Spawn<T>(string prefab) where T : Component
        {
            Play.Do("press Slash", "click " + prefab, "click CreatePrefabButton", "press Slash");
            // The last object of that type found is taken as the one just spawned.
            return Object.FindObjectsOfType<T>().Last();
        }

        static float Health()
        {
            return Host.Scene.Get<float>(PlayerStatistics.Instance, "_health");
        }

        [Fact]
        public void Fish_a_whale_and_birds_move_around_the_swimmer_and_a_shark_circles_and_bites_then_flees_when_hurt()
        {
            PlayerMovement player = NewGame();
            // Three seconds of forward axis move the player before the creatures appear.
            Play.Do("axis Vertical 1", "wait 3", "axis Vertical 0");
            Whale_Creature whale = Spawn<Whale_Creature>("WHALE");
            Piscus_Creature shark = Spawn<Piscus_Creature>("SHARK_TIGER");
            // All active fish of every pool in the current biome, with their positions taken
            // before waiting.
            var fish = FishSystem.Instance.ActualFish[StrandedWorld.Instance.CurrentBiome].SelectMany(p => p.ActiveFish).ToList();
            Vector3[] fishAt = fish.Select(f => f.transform.position).ToArray();
            Vector3 whaleAt = whale.transform.position;
            float health = Health();

            Play.Do("wait 3");
            Assert.Equal(Piscus_Creature.BehaviourState.CircleTarget, shark.CurrentState);
            // Waits in 5 s steps, up to 100 s, until the shark's bites have taken more than 150
            // health.
            for (int i = 0; i < 20 && Health() > health - 150f; i++) Play.Do("wait 5");
            Assert.True(Health() < health - 150f);

            Assert.Equal(12, fish.Count);
            // More than 6 of the 12 fish must have moved, and all must stay within 40 of the
            // player.
            Assert.True(fish.Where((f, i) => f.transform.position != fishAt[i]).Count() > 6);
            Assert.All(fish, f => Assert.InRange(Vector3.Distance(f.transform.position, player.transform.position), 0f, 40f));
            // The whale idles or circles at random times, so it is watched until it has gone 5 away.
            for (int i = 0; i < 10 && Vector3.Distance(whale.transform.position, whaleAt) <= 5f; i++) Play.Do("wait 3");
            Assert.True(Vector3.Distance(whale.transform.position, whaleAt) > 5f);
            Assert.Contains(Object.FindObjectsOfType<FlockChild>(), b => b.CurrentState.Equals(FlockChildState.Flying));

            Play.Do("wait 7");
            // 330 damage makes the shark flee; another 100 kills it, and after a short wait the
            // destroyed object compares equal to null.
            shark.GetComponent<InteractiveObject_PISCUS>().Damage(330f);
            Assert.Equal(Piscus_Creature.BehaviourState.Flee, shark.CurrentState);
            shark.GetComponent<InteractiveObject_PISCUS>().Damage(100f);
            Play.Do("wait 0.1");
            Assert.True(shark == null);
        }

        [Fact]
        public void On_the_raft_a_snake_bites_for_75_and_flees_and_a_killed_crab_can_be_picked_up()
        {
            NewGame();
            float health = Health();
            Snake snake = Spawn<Snake>("SNAKE");
            Play.Do("wait 1");
            // A bite of 75 falls between 76 and 70 below the starting health.
            Assert.InRange(Health(), health - 76f, health - 70f);
            Assert.Equal(LandAnimalState.Flee, snake.CurrentState);

            InteractiveObject_CRAB crab = Spawn<InteractiveObject_CRAB>("Crab");
            // 10 damage kills the crab; picking it up then holds its body, which no longer has a
            // LandCrab component.
            crab.Damage(10f);
            Play.Do("press Pickup", "wait 0.5");
            Assert.False(crab.IsAlive);
            Assert.Null(crab.GetComponent<LandCrab>());
            Assert.Same(crab, Holder.Instance.CurrentObject);
        }

        [Fact]
        public void A_crab_flees_a_player_within_3_5_units_and_past_5_hides_at_the_nearest_free_spot()
        {
            Play.Start();
            // A 100 by 100 box collider is the ground; the player is a bare object tagged Player,
            // 2 from the crab.
            new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            GameObject player = new GameObject("Player") { tag = "Player" };
            player.transform.position = new Vector3(0f, 0.5f, 2f);
            HidingSpot far = new GameObject("Far").AddComponent<HidingSpot>(), near = new GameObject("Near").AddComponent<HidingSpot>();
            far.transform.position = new Vector3(-30f, 0.5f, -30f);
            // From the crab at the origin the near spot is about 11.3 away and the far one about
            // 42.4, so the near one is the nearest free spot.
            near.transform.position = new Vector3(8f, 0.5f, -8f);
            LandCrab crab = Object.Instantiate(Resources.Load<GameObject>(Host.WorldPrefabs.Crab), new Vector3(0f, 0.5f, 0f), Quaternion.identity).GetComponent<LandCrab>();
            // Two engine steps: at a distance of 2, within 3.5, the crab flees.
            Engine.Step(2);
            Assert.Equal(LandAnimalState.Flee, crab.CurrentState);

            // At 20 away, past 5, the crab takes a hiding spot within half a second.
            player.transform.position = new Vector3(0f, 0.5f, 20f);
            Engine.Run(0.5f);
            Assert.Equal(LandAnimalState.Hide, crab.CurrentState);
            Assert.Same(crab, near.HideChild);
            // Runs in 0.1 s steps, up to 15 s, until the crab leaves Hide; it must end Idle within
            // 1 of the near spot, which is then no longer occupied.
            for (int i = 0; i < 150 && Equals(crab.CurrentState, LandAnimalState.Hide); i++)
                Engine.Run(0.1f);
            Assert.Equal(LandAnimalState.Idle, crab.CurrentState);
            Assert.InRange(Vector3.Distance(crab.transform.position, near.transform.position), 0f, 1f);
            Assert.False(near.Occupied);
        }
    }
}
