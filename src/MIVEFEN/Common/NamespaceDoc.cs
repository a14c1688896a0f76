// Declares namespace MIVEFEN.Common, which the game imports; none of its types are used yet.
namespace MIVEFEN.Common
{
    internal static class NamespaceDoc
    {
    }
}
