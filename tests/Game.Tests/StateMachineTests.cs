/*
 * Checks the order in which StateMachine runs a state's update, exit and enter methods when the
 * current state changes. Creature records each call in Steps. Its methods are named after the Mood
 * values, with the suffixes the state machine runs, as the recorded steps show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StateMachineTests
    {
        enum Mood { Calm, Angry }

        class Creature : StateMachine<Creature>
        {
            public readonly List<string> Steps = new List<string>();
            void Calm_Update() { Steps.Add("calm"); }
            IEnumerator Calm_ExitState() { Steps.Add("leave calm"); yield break; }
            IEnumerator Angry_EnterState() { Steps.Add("enter angry"); yield return null; Steps.Add("angry a frame on"); }
            void Angry_Update() { Steps.Add("angry"); }
        }

        [Fact]
        public void A_state_change_leaves_the_old_state_enters_the_new_and_updates_it()
        {
            Engine.Reset();
            Creature creature = new GameObject("creature").AddComponent<Creature>();
            creature.CurrentState = Mood.Calm;
            Engine.Step(1);
            creature.CurrentState = Mood.Angry;
            // Setting the same state a second time must not leave and enter it again.
            creature.CurrentState = Mood.Angry;
            Engine.Step(1);

            // Angry's update runs before its enter coroutine goes on past its yield.
            Assert.Equal(new[] { "calm", "leave calm", "enter angry", "angry", "angry a frame on" }, creature.Steps);
        }
    }
}
