/*
 * Account info holding a Google ID and mail address, always typed as GoogleAccount.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct GoogleInfo : AccountInfo
    {
        public string googleID;
        public string mail;

        public AccountType Type
        {
            get { return AccountType.GoogleAccount; }
        }
    }
}
