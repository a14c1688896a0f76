/*
 * Login credentials for one provider. LoginWithCustomData unboxes them to the struct that Type
 * selects.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public interface LoginData
    {
        AccountType Type { get; }
    }
}
