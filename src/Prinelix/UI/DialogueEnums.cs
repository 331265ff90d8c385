/*
 * Declares dialogue icon, button-set and dialogue-type options; None, Ok and Base are the zero
 * defaults.
 */
namespace Prinelix.UI
{
    public enum DialogueIcon
    {
        None,
        Information,
        Warning
    }

    public enum DialogueButton
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel,
        Custom,
        None
    }

    public enum DialogueType
    {
        Base,
        Input
    }
}
