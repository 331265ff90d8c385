/*
 * Declares flock species and flock child states; None and Idle are the zero defaults.
 */
namespace Prinelix
{
    public enum FlockSpecies
    {
        None, Bat, Seagull
    }

    public enum FlockChildState
    {
        Idle, Flying, Landing, TakingOff, Dying
    }
}
