// Stand-in for the Facebook SDK for Unity (Facebook.Unity): signs in the one local user of this device, whose id is
// made once and kept in a file under Application.persistentDataPath; "/me" answers that user's id and name. Answers
// reach the callback at once; with no network, every call fails.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public static class FB
    {
        class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
        }

        static string UserId
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "FacebookUser.txt");
                if (!File.Exists(path))
                    File.WriteAllText(path, new System.Random().NextInt64(100000000000000, 999999999999999).ToString());
                return File.ReadAllText(path);
            }
        }

        static Result Answer(string rawResult)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return new Result { Error = "Network unavailable: Facebook cannot be reached" };
            return new Result { RawResult = rawResult };
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result result = Answer("{\"user_id\":\"" + UserId + "\"}");
            if (callback != null) callback(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Result result = query.StartsWith("/me")
                ? Answer(System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string> { { "id", UserId }, { "name", Environment.UserName } }))
                : new Result { Error = "Unsupported query: " + query };
            if (callback != null) callback(result);
        }
    }
}
