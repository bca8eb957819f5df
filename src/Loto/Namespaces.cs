// Namespaces the scripts import without using a type from them.
namespace Loto.UI
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Loto.States
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Loto.Authorization
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Loto.Instances
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Framework
{
    internal static class NamespacePlaceholder
    {
    }
}
