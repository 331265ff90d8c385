/*
 * Declares land species and land animal states; None and Idle are the zero defaults.
 */
namespace Prinelix
{
    public enum LandSpecies
    {
        None, Snake, Boar, Crab
    }

    public enum LandAnimalState
    {
        Idle, Explore, AttackStance, Flee, Hide, Chase, Dying, Climb
    }
}
