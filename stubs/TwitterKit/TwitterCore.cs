// Stand-in for Twitter Kit's sign-in entry point (TwitterKit.Unity): signs in a guest session at once; with no
// network, the log-in fails with an ApiError.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
    public static class TwitterCore
    {
        internal static ApiError Offline
        {
            get { return Application.internetReachability == NetworkReachability.NotReachable ? new ApiError("Network unavailable: Twitter cannot be reached") : null; }
        }

        public static void LogInGuest(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            ApiError error = Offline;
            if (error != null) { if (failureCallback != null) failureCallback(error); }
            else if (successCallback != null) successCallback(new TwitterSession());
        }
    }
}
