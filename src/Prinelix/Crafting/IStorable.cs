namespace Prinelix.Crafting
{
    public interface IStorable
    {
        /// <summary>
        /// Puts the object away (out of the world's physics); false when it cannot be stored.
        /// </summary>
        bool Store();
        void Release();
    }
}
