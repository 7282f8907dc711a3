// Stand-ins for two namespaces of the maker's framework that src/ imports but takes nothing
// from; each only has to exist.
namespace MelviRix.Channel.Math
{
    internal static class NamespaceMarker
    {
    }
}

namespace MelviRix.Platform.Logger
{
    internal static class NamespaceMarker
    {
    }
}
