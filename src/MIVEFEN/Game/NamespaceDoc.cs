// Declares namespace MIVEFEN.Game, which the game imports; none of its types are used yet.
namespace MIVEFEN.Game
{
    internal static class NamespaceDoc
    {
    }
}
