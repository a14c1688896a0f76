/*
 * Internal contract for a Twitter client: set up consumer credentials, log in and out, read the
 * session, request email and compose posts with image and hashtags.
 */
using TwitterKit.Unity;

namespace TwitterKit.Internal
{
    internal interface ITwitter
    {
        void Init(string consumerKey, string consumerSecret);
        void LogIn();
        void LogOut();
        TwitterSession Session();
        void RequestEmail(TwitterSession session);
        void Compose(TwitterSession session, string imageUri, string text, string[] hashtags);
    }
}
