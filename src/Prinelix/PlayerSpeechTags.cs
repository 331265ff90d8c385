/*
 * Holds string constants for player status speech tags, and each value is the member name with a
 * STATUS_ prefix.
 */
namespace Prinelix
{
    public static class PlayerSpeechTags
    {
        /// <summary>
        /// As const, every value is copied into each referencing assembly when it is compiled.
        /// </summary>
        public const string HEALTH_REGENERATION = "STATUS_HEALTH_REGENERATION";
        public const string TIRED = "STATUS_TIRED";
        public const string STARVING = "STATUS_STARVING";
        public const string DEHYDRATION = "STATUS_DEHYDRATION";
        public const string BROKEN_BONES = "STATUS_BROKEN_BONES";
        public const string ILLNESS = "STATUS_ILLNESS";
        public const string POISON = "STATUS_POISON";
        public const string BLEEDING = "STATUS_BLEEDING";
        public const string HYPOTHERMIA = "STATUS_HYPOTHERMIA";
    }
}
