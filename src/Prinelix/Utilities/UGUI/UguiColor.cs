/*
 * Holds colors as six-digit hexadecimal RGB strings with no leading hash, in an object-colors
 * group and a console-colors group. Every entry is const, so its text is copied into each assembly
 * that refers to it when compiled.
 */
namespace Prinelix.Utilities.UGUI
{
    public static class UGUIColor
    {
        // OBJECT COLORS
        public const string RED = "C40000";
        public const string BLUE = "003CFF";
        public const string YELLOW = "FFE400";
        public const string GREEN = "00B600";
        public const string ORANGE = "FF4F00";

        // CONSOLE COLORS
        public const string INSTRUCTION = "FFE400";
        /// <summary>
        /// Console colors continue from here, and INSTRUCTION above uses exactly the same string as
        /// YELLOW, so the two look identical.
        /// </summary>
        public const string CONSOLE_PARAMETER = "33EE33";
        public const string CONSOLE_COMMAND = "2B99E7";
        public const string CONSOLE_AUTOCOMPLETE = "660090";
        public const string CONSOLE_SECONDARY_TEXT = "606060";
        public const string CONSOLE_LOG = "DCDCDC";
        public const string CONSOLE_WARNING = "CCAA00";
        public const string CONSOLE_ERROR = "FF6000";
        public const string CONSOLE_EXCEPTION = "FF0000";
        public const string CONSOLE_ASSERT = "0000FF";
    }
}
