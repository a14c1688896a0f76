// Stand-in for the PlayFab client SDK and service (PlayFab): the error handed to a failed call's callback.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        ConnectionError, InvalidParams, NotAuthenticated, AccountNotFound, InvalidEmailOrPassword,
        InvalidUsernameOrPassword, UsernameNotAvailable, EmailAddressNotAvailable, LinkedAccountAlreadyClaimed,
        AccountAlreadyLinked, AccountNotLinked, InsufficientFunds, InvalidReceipt, APIRequestLimitExceeded,
        APIClientRequestRateLimitExceeded
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public object CustomData;
    }
}
