namespace Prinelix.Crafting
{
    /// <summary>
    /// Values are implicit: NONE is 0 and each member counts up in declaration order, so Pineappple
    /// is 10. Inserting a member shifts every value after it.
    /// </summary>
    public enum PlantType
    {
        /// <summary>
        /// Base TYPE
        /// </summary>
        NONE,

        /// <summary>
        /// A sugary plant
        /// </summary>
        Pipi,

        /// <summary>
        /// A watery plant
        /// </summary>
        Kura,

        /// <summary>
        /// A tough hard check plant 
        /// </summary>
        Quwawa,

        /// <summary>
        /// A regenerating plant
        /// </summary>
        Luna,

        /// <summary>
        /// The Mystery Plant
        /// </summary>
        Nightshade,

        /// <summary>
        /// A woody plant
        /// </summary>
        Wavulavula,

        /// <summary>
        /// Hey, Car!
        /// </summary>
        Coca,

        /// <summary>
        /// Hey, spliff!
        /// </summary>
        Ganja,

        /// <summary>
        /// The only plant splitting into 2
        /// </summary>
        Potato,

        /// <summary>
        /// The second and only other easter egg plant, the Pineapple
        /// </summary>
        Pineappple,
    }
}
