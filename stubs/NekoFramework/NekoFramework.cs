// Stand-in for NekoFramework.UI: the game imports the namespace (MiniMap.cs) but uses nothing of it.
namespace NekoFramework.UI
{
    internal static class Placeholder { }
}
