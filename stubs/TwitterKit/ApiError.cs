// Stand-in for Twitter Kit's ApiError (TwitterKit.Unity): the error handed to failure callbacks.
namespace TwitterKit.Unity
{
    public class ApiError
    {
        public string message;

        internal ApiError(string message) { this.message = message; }
    }
}
