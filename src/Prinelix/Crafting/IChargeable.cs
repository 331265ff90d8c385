/*
 * Adds a secondary action to useable, reloadable objects, split into pre, use and post steps, with
 * charge and use sound clips.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface IChargeable : IUseable, IReloadable, IAnimatableSecondary
    {
        bool CanUseSecondary { get; set; }

        AudioClip SecondaryChargeClip { get; }
        AudioClip SecondaryUseClip { get; }

        void PreSecondary();
        void UseSecondary();
        void PostSecondary();
    }
}
