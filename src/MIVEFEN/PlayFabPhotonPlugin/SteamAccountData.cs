/*
 * Steam forms of the account info, link data and login data types. The info carries a Steam ID,
 * the link and login data carry a Steam ticket, and each Type reports AccountType.Steam.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct SteamInfo : AccountInfo
    {
        public string steamId;

        public AccountType Type
        {
            get { return AccountType.Steam; }
        }
    }

    public struct SteamLinkData : LinkData
    {
        public string steamTicket;

        public AccountType Type
        {
            get { return AccountType.Steam; }
        }
    }

    public struct SteamLoginData : LoginData
    {
        public string steamTicket;

        public AccountType Type
        {
            get { return AccountType.Steam; }
        }
    }
}
