// Stand-in for the Unity engine: namespaces the game's scripts import but use nothing from. A
// namespace only exists across assemblies through a type in it, hence one internal marker each.
namespace UnityEngine.Profiling { internal static class Marker { } }
