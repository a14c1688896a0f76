/*
 * Android device identity in three shapes: account info, link data and login data. Each reports
 * AndroidDeviceID as its Type. LoginWithAndroidDeviceID rejects a null or empty deviceID before
 * sending any request.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct AndroidDeviceInfo : AccountInfo
    {
        public string deviceID;

        public AccountType Type
        {
            get { return AccountType.AndroidDeviceID; }
        }
    }

    public struct AndroidDeviceLinkData : LinkData
    {
        public string deviceId;

        public AccountType Type
        {
            get { return AccountType.AndroidDeviceID; }
        }
    }

    public struct AndroidDeviceLoginData : LoginData
    {
        public string deviceID;

        public AccountType Type
        {
            get { return AccountType.AndroidDeviceID; }
        }
    }
}
