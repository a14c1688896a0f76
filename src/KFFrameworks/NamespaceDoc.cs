// Declares namespace KFFrameworks, which the game imports; none of its types are used yet.
namespace KFFrameworks
{
    internal static class NamespaceDoc
    {
    }
}
