/*
 * LoginData whose Type always reports AccountType.Twitch; it holds no fields.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct TwitchLoginData : LoginData
    {
        public AccountType Type
        {
            get { return AccountType.Twitch; }
        }
    }
}
