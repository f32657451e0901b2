// Stand-in for namespaces of frame8's ScrollRectItemsAdapter package that src imports but uses
// nothing from: a namespace exists for an importing assembly only when it holds a type.
namespace frame8.Logic.Misc.Visual.UI.MonoBehaviours
{
    internal static class NamespaceMarker
    {
    }
}

namespace frame8.Logic.Misc.Visual.UI.MyScrollView
{
    internal static class NamespaceMarker
    {
    }
}

namespace frame8.Logic.Misc.Visual.UI.MyGridLayoutGroup
{
    internal static class NamespaceMarker
    {
    }
}

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.Util
{
    internal static class NamespaceMarker
    {
    }
}
