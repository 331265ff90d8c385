// Stand-in for UnityEngine.Scripting (engine is absent): the namespace is imported by two scripts, nothing in it is used.
namespace UnityEngine.Scripting { internal static class NamespaceMarker { } }
