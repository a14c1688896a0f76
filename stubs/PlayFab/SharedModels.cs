// Stand-in for the PlayFab client SDK and service (PlayFab.SharedModels): the bases of requests and results.
namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}
