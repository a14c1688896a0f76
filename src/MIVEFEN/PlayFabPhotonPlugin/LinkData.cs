/*
 * Data for linking a provider to an account, tagged with the provider's Type.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public interface LinkData
    {
        AccountType Type { get; }
    }
}
