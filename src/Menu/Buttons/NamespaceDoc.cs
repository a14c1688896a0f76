// Declares namespace Menu.Buttons, which the game imports; none of its types are used yet.
namespace Menu.Buttons
{
    internal static class NamespaceDoc
    {
    }
}
