// Stand-in for Twitter Kit's sign-in entry point (TwitterKit.Unity): no network here, so every log-in fails with an ApiError.
using System;

namespace TwitterKit.Unity
{
    public static class TwitterCore
    {
        internal const string Offline = "Network unavailable: Twitter cannot be reached";

        public static void LogInGuest(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            if (failureCallback != null) failureCallback(new ApiError(Offline));
        }
    }
}
