// Stand-in for Twitter Kit's signed-in session (TwitterKit.Unity): composing a tweet fails, as there is no network.
using System;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
        internal TwitterSession() { }

        public void ComposeWithTweetCompositionCancelButton(string imageUri, string text, string[] hashtags, Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            if (failureCallback != null) failureCallback(new ApiError(TwitterCore.Offline));
        }
    }
}
