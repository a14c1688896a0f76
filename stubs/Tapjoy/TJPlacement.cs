// Stand-in for the Tapjoy SDK's placement (TapjoyUnity): the SDK is never connected here, so content requests fail.
using System;

namespace TapjoyUnity
{
    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;
        public static event Action<TJPlacement> OnVideoStart;
        public static event Action<TJPlacement, string> OnVideoError;
        public static event Action<TJPlacement> OnVideoComplete;

        readonly string name;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

        public string GetName() { return name; }

        public bool IsContentAvailable() { return false; }

        /// <summary>
        /// Fails at once inside the call without any request, while the real SDK answers later
        /// through OnRequestSuccess or OnRequestFailure.
        /// </summary>
        public void RequestContent()
        {
            if (OnRequestFailure != null) OnRequestFailure(this, "Tapjoy SDK is not connected");
        }

        public void ShowContent() { }
    }
}
