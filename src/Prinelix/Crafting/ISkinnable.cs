/*
 * Skinnable object that needs a skill: meat type, a flag, failed-attempt and skinned counters, a
 * quantity, and its renderers.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public interface ISkinnable : INeedSkills, IBase
    {
        SkinningMeatType MeatType { get; }
        bool CanSkin { get; set; }
        int FailedAttempts { get; set; }
        int Skinned { get; set; }
        int Quantity { get; }

        Renderer[] renderers { get; }
    }
}
