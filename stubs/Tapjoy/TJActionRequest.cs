// Stand-in for the Tapjoy SDK's purchase/reward action request (TapjoyUnity): the game acknowledges it; nothing to send without a connection.
namespace TapjoyUnity
{
    public class TJActionRequest
    {
        internal TJActionRequest() { }

        public void Completed() { }
    }
}
