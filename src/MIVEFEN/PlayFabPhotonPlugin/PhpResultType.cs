/*
 * Outcome kinds: success, or a failed connection.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public enum PhpResultType
    {
        Success,
        ConnectionFailed
    }
}
