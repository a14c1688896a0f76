// Declares namespace MIVEFEN.Window, which the game imports; none of its types are used yet.
namespace MIVEFEN.Window
{
    internal static class NamespaceDoc
    {
    }
}
