/*
 * Email account info and email-plus-password login data, both typed EmailAddress.
 * LoginWithEmailAddress needs email and password to both be non-empty.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct EmailInfo : AccountInfo
    {
        public string email;

        public AccountType Type
        {
            get { return AccountType.EmailAddress; }
        }
    }

    public struct EmailAddressLoginData : LoginData
    {
        public string email;
        public string password;

        public AccountType Type
        {
            get { return AccountType.EmailAddress; }
        }
    }
}
