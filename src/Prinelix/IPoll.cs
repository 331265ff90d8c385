namespace Prinelix
{
    /// <summary>
    /// Something brought up to date when its owner polls it, rather than every frame.
    /// </summary>
    public interface IPoll
    {
        void Poll();
    }
}
