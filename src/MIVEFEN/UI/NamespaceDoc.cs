// Declares namespace MIVEFEN.UI, which the game imports; none of its types are used yet.
namespace MIVEFEN.UI
{
    internal static class NamespaceDoc
    {
    }
}
