/*
 * iOS device account info that reports IOSDeviceID as its Type.
 */
namespace MIVEFEN.PlayFabPhotonPlugin
{
    public struct IosDeviceInfo : AccountInfo
    {
        public string iosDeviceInfoID;

        public AccountType Type
        {
            get { return AccountType.IOSDeviceID; }
        }
    }
}
