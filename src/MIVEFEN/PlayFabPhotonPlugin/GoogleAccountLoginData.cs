/*
 * Login payload carrying a Google access token, always typed as GoogleAccount.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct GoogleAccountLoginData : LoginData
    {
        public string accessToken;

        public AccountType Type
        {
            get { return AccountType.GoogleAccount; }
        }
    }
}
