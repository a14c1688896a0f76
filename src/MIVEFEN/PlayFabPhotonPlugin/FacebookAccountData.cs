/*
 * Facebook account info plus link and login data, all typed Facebook. Link and login data carry
 * only an access token. LoginWithFacebook sends nothing and fails with InvalidParams when that
 * token is null or empty.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct FacebookInfo : AccountInfo
    {
        public string facebookID;
        public string facebookFullName;

        public AccountType Type
        {
            get { return AccountType.Facebook; }
        }
    }

    public struct FacebookLinkData : LinkData
    {
        public string accessToken;

        public AccountType Type
        {
            get { return AccountType.Facebook; }
        }
    }

    public struct FacebookLoginData : LoginData
    {
        public string accessToken;

        public AccountType Type
        {
            get { return AccountType.Facebook; }
        }
    }
}
