// Declares namespace Menu.PlayerCar, which RaceTier.cs imports; none of its types are used yet.
namespace Menu.PlayerCar
{
    internal static class NamespaceDoc
    {
    }
}
