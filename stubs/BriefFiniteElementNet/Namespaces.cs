// Stand-in for BriefFiniteElementNet: namespaces that src/ names only in usings and takes nothing
// from.
namespace BriefFiniteElementNet.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace BriefFiniteElementNet.Loads
{
    internal static class NamespaceMarker
    {
    }
}

namespace BriefFiniteElementNet.Stiffness
{
    internal static class NamespaceMarker
    {
    }
}

namespace BriefFiniteElementNet.Tools
{
    internal static class NamespaceMarker
    {
    }
}
