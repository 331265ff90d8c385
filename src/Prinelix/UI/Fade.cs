/*
 * Declares a fade direction, In or Out, and a fade type, Black or Gradient.
 */
namespace Prinelix.UI
{
    public enum FadeDirection
    {
        In,
        Out
    }

    public enum FadeType
    {
        Black,
        Gradient
    }
}
