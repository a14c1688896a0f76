// Debug helpers (RaceMapItem names it as DU; nothing of it is called).
public static class DebugUtilities
{
}
