/*
 * PlayFab username account data. Link data adds an email to the username and password; login data
 * uses username and password only. LoginWithPlayFab rejects either field when empty.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct PlayFabLinkData : LinkData
    {
        public string userName;
        public string email;
        public string password;

        public AccountType Type
        {
            get { return AccountType.PlayFab; }
        }
    }

    public struct PlayFabLoginData : LoginData
    {
        public string userName;
        public string password;

        public AccountType Type
        {
            get { return AccountType.PlayFab; }
        }
    }
}
