/*
 * Two value types for a CustomID account: login data and account info each carry a customID string
 * and report AccountType.CustomID.
 */
using System;

namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct CustomIDLoginData : LoginData
    {
        public string customID;

        public AccountType Type
        {
            get { return AccountType.CustomID; }
        }
    }

    public struct CustomIdInfo : AccountInfo
    {
        public string customID;

        public AccountType Type
        {
            get { return AccountType.CustomID; }
        }
    }
}
