/*
 * Game Center account info plus link and login data, all typed GameCenter. Each struct names its
 * id field differently. LoginWithGameCenter sends playerID as PlayerId and rejects an empty one.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct GameCenterInfo : AccountInfo
    {
        public string gameCenterID;

        public AccountType Type
        {
            get { return AccountType.GameCenter; }
        }
    }

    public struct GameCenterLinkData : LinkData
    {
        public string gameCenterId;

        public AccountType Type
        {
            get { return AccountType.GameCenter; }
        }
    }

    public struct GameCenterLoginData : LoginData
    {
        public string playerID;

        public AccountType Type
        {
            get { return AccountType.GameCenter; }
        }
    }
}
