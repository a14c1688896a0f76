/*
 * Kongregate account info plus link and login data, all typed Kongregate. Link and login data
 * carry an id and an auth ticket. LoginWithKongregate sends both, and fails with InvalidParams
 * unless both are non-empty.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct KongregateInfo : AccountInfo
    {
        public string iosDeviceInfoID;
        public string name;

        public AccountType Type
        {
            get { return AccountType.Kongregate; }
        }
    }

    public struct KongregateLinkData : LinkData
    {
        public string kongregateID;
        public string authTicket;

        public AccountType Type
        {
            get { return AccountType.Kongregate; }
        }
    }

    public struct KongregateLoginData : LoginData
    {
        public string kongregateID;
        public string authTicket;

        public AccountType Type
        {
            get { return AccountType.Kongregate; }
        }
    }
}
