// Stand-in for the Smooth.Foundations namespaces the game imports without using anything from them.
namespace Smooth.Delegates { internal static class NamespaceMarker { } }
namespace Smooth.Algebraic { internal static class NamespaceMarker { } }
namespace Smooth.Algorithms { internal static class NamespaceMarker { } }
namespace Smooth.Collections { internal static class NamespaceMarker { } }
