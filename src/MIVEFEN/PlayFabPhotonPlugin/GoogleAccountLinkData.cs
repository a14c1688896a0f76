/*
 * Link payload carrying a Google access token, always typed as GoogleAccount.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct GoogleAccountLinkData : LinkData
    {
        public string accessToken;

        public AccountType Type
        {
            get { return AccountType.GoogleAccount; }
        }
    }
}
