/*
 * Float extensions: Sqr squares a value, and Normalize maps min to 0 and max to 1, so 15 within
 * 10..20 gives 0.5.
 */
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class PrinelixMath 
    {
        public static float Sqr(this float value) 
        {
            return value * value;
        }

        public static float Normalize (this float value, float min, float max)
        {
            return ((value - min) / (max - min));
        }
    }
}
