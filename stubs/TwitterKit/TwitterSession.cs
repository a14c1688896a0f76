// Stand-in for Twitter Kit's signed-in session (TwitterKit.Unity): composing a tweet posts it at once and hands the
// new tweet's address to the success callback; with no network, it fails with an ApiError.
using System;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
        internal TwitterSession() { }

        public void ComposeWithTweetCompositionCancelButton(string imageUri, string text, string[] hashtags, Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            TwitterCore.Answer("https://twitter.com/i/web/status/" + DateTime.UtcNow.Ticks, successCallback, failureCallback);
        }
    }
}
