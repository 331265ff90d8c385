// Stand-in for Easy Decal's namespace ch.sycoforge.Decal (absent): imported by the game, nothing in it is used.
namespace ch.sycoforge.Decal { internal static class NamespaceMarker { } }
