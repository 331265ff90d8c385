/*
 * Door object exposing its Door array, opened and opening flags, and open and close sounds.
 */
namespace Prinelix.Crafting
{
    public interface IDoor : IBase
    {
        Door[] Doors { get; }

        bool IsOpened { get; set; }
        bool IsOpening { get; set; }

        UnityEngine.AudioClip OpenSound { get; }
        UnityEngine.AudioClip CloseSound { get; }
    }
}
