// Part of the BLToolkit stand-in: namespaces the tree imports but takes no type from. Each needs one
// type to exist for the compiler.
namespace BLToolkit.ComponentModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace BLToolkit.ComponentModel.Validation
{
    internal static class NamespaceMarker
    {
    }
}

namespace BLToolkit.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace BLToolkit.DataAccess
{
    internal static class NamespaceMarker
    {
    }
}

namespace BLToolkit.Reflection.Emit
{
    internal static class NamespaceMarker
    {
    }
}
