namespace Prinelix.UI
{
    /// <summary>
    /// The picture that follows the pointer while a map entry is dragged onto the world grid.
    /// </summary>
    public class MapHandle : ViewPresenter
    {
        public TextureViewPresenter HandleSprite;
    }
}
