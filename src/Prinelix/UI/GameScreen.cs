/*
 * Enum with one member, Death, which is also its zero default.
 */
namespace Prinelix.UI
{
    public enum GameScreen
    {
        Death,
    }
}
