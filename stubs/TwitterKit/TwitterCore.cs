// Stand-in for Twitter Kit's sign-in entry point (TwitterKit.Unity): signs in a guest session at once; with no
// network, the log-in fails with an ApiError.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
    public static class TwitterCore
    {
        // Hands the answer to the success callback, or an ApiError to the failure callback when there is no network.
        internal static void Answer<T>(T result, Action<T> successCallback, Action<ApiError> failureCallback)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (failureCallback != null) failureCallback(new ApiError("Network unavailable: Twitter cannot be reached"));
            }
            else if (successCallback != null) successCallback(result);
        }

        public static void LogInGuest(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            Answer(new TwitterSession(), successCallback, failureCallback);
        }
    }
}
