// Stand-in for the PlayFab client SDK and service (PlayFab): the settings the game sets.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }
}
