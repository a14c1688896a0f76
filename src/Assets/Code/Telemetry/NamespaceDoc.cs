// Declares namespace Assets.Code.Telemetry, which the game imports; none of its types are used yet.
namespace Assets.Code.Telemetry
{
    internal static class NamespaceDoc
    {
    }
}
