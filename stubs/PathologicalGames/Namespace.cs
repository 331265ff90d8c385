// Stand-in for Pool Manager's namespace PathologicalGames (absent): imported by the game, nothing in it is used.
namespace PathologicalGames { internal static class NamespaceMarker { } }
