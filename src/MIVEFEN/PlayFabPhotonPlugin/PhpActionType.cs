/*
 * Action kinds; ArchiveLeaderboards is the only value defined.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public enum PhpActionType
    {
        ArchiveLeaderboards
    }
}
