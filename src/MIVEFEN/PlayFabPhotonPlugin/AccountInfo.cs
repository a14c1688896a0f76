/*
 * Account details from any provider report which provider they describe through Type.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public interface AccountInfo
    {
        AccountType Type { get; }
    }
}
