/*
 * Contract for connectivity checks: initialise, query connection kinds, and register or
 * deregister.
 */
namespace MIVEFEN.Connectivity.Internal
{
    public interface IConnectivity
    {
        void Init();
        bool IsConnected();
        bool IsConnectedWifi();
        bool IsConnectedMobile();
        bool IsConnectedFast();
        void Register();
        void Deregister();
    }
}
