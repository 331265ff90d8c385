using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        // New Game, the intro skipped: the player stands on the life raft.
        static PlayerMovement NewGame()
        {
            Play.Start();
            MainMenuController.Instance.NewGame();
            Play.Do("wait 6", "press Escape", "wait 1");
            return PlayerMovement.Instance;
        }

        static HashSet<PlayerEffect> Effects()
        {
            return Scene.Get<HashSet<PlayerEffect>>(PlayerStatistics.Instance, "_playerEffects");
        }

        [Fact]
        public void The_player_walks_off_the_raft_swims_turns_and_dives_while_breath_runs_down()
        {
            PlayerMovement player = NewGame();
            Vector3 start = player.transform.position;
            Play.Do("axis Vertical 1", "wait 3", "axis Vertical 0", "wait 1");
            Assert.True(player.transform.position.z > start.z + 4f);
            Assert.True(player.inWater && player.isFloating);

            Play.Do("axis Mouse X 1", "wait 1", "axis Mouse X 0", "axis Mouse Y -1", "wait 0.1", "axis Mouse Y 0", "wait 1");
            Play.Do("axis Vertical 1", "wait 3", "axis Vertical 0");
            Assert.True(Mathf.Abs(player.transform.position.x - start.x) > 1f && player.transform.position.y < -1f);
            Assert.True(PlayerStatistics.Instance.breath < 95f);
        }

        [Theory]
        [InlineData(6f, 600f, false)]
        [InlineData(8f, 500f, true)]
        public void A_fall_onto_the_raft_costs_100_health_or_200_and_broken_bones_past_5_units(float height, float health, bool broken)
        {
            PlayerMovement player = NewGame();
            player.transform.position += Vector3.up * height;
            Play.Do("wait 3");
            Assert.Equal(health / 700f, PlayerStatistics.Instance.HealthPercent, 2);
            Assert.Equal(broken, Effects().Contains(StatusEffect.BROKEN_BONES));
        }
    }
}
