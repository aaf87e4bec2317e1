// Stand-in for netDxf: namespaces that src/ names only in usings (DxfExporter.cs, WallPlacer.cs)
// and takes nothing from.
namespace netDxf.Blocks
{
    internal static class NamespaceMarker
    {
    }
}

namespace netDxf.Header
{
    internal static class NamespaceMarker
    {
    }
}

namespace netDxf.IO
{
    internal static class NamespaceMarker
    {
    }
}

namespace netDxf.Objects
{
    internal static class NamespaceMarker
    {
    }
}
