/*
 * Providers for login and linking. LoginWithCustomData switches on these values to pick a PlayFab
 * request.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public enum AccountType
    {
        AndroidDeviceID,
        CustomID,
        EmailAddress,
        Facebook,
        GameCenter,
        GoogleAccount,
        IOSDeviceID,
        Kongregate,
        PlayFab,
        Steam,
        Twitch
    }
}
