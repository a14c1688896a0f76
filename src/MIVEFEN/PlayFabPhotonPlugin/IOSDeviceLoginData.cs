/*
 * Login data carrying an iOS device id, always of the IOSDeviceID account type.
 */
namespace MIVEFEN.PlayFabPhotonPlugin {
  public struct IOSDeviceLoginData : LoginData {
    public string deviceID;

    public AccountType Type {
      get {
        return AccountType.IOSDeviceID;
      }
    }
  }
}
