/*
 * Link data carrying an iOS device id, always of the IOSDeviceID account type.
 */
namespace MIVEFEN.PlayFabPhotonPlugin {
  public struct IOSDeviceLinkData : LinkData {
    public string deviceId;

    public AccountType Type {
      get {
        return AccountType.IOSDeviceID;
      }
    }
  }
}
