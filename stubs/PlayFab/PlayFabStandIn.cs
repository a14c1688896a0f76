// Stand-in for the PlayFab client SDK and service (PlayFab): the in-memory service behind PlayFabClientAPI.
// Answers reach the game's callbacks at the start of the next engine frame. Tests may reset the store, fill
// the title data, set the clock, or set Offline so that every call fails.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        public static bool Offline;
        public static Func<DateTime> UtcNow = () => DateTime.UtcNow;
        public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();

        internal static readonly List<Account> accounts = new List<Account>();
        internal static Account current;
        internal static readonly System.Random random = new System.Random();
        static readonly List<Action> pending = new List<Action>();

        internal class Account
        {
            public string Id, Username, Email, Password, DisplayName, ServerTicket, FacebookId, FacebookName, Game;
            public int? Power;
            public readonly Dictionary<string, string> Links = new Dictionary<string, string>();
            public readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
            public readonly Dictionary<string, int> Currency = new Dictionary<string, int>();

            public string Link(string kind)
            {
                string key;
                return Links.TryGetValue(kind, out key) ? key : null;
            }
        }

        internal class Failure : Exception
        {
            public readonly PlayFabErrorCode code;
            public Failure(PlayFabErrorCode code, string message) : base(message) { this.code = code; }
        }

        static PlayFabStandIn()
        {
            EngineHost.FrameStarted += dt => Deliver();
            EngineHost.Resetting += () => pending.Clear();
        }

        public static void Reset()
        {
            accounts.Clear();
            current = null;
            pending.Clear();
            TitleData.Clear();
            Offline = false;
        }

        static void Deliver()
        {
            Action[] batch = pending.ToArray();
            pending.Clear();
            foreach (Action answer in batch)
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Call<T>(PlayFabRequestCommon request, bool needsLogin, Func<T> work, Action<T> onResult, Action<PlayFabError> onError, object customData) where T : PlayFabResultCommon
        {
            T result = null;
            PlayFabError error = null;
            try
            {
                if (Offline) throw new Failure(PlayFabErrorCode.ConnectionError, "Cannot reach the PlayFab service");
                // The real SDK throws at the call when no player is logged in, while here the
                // NotAuthenticated error reaches the error callback at the next frame.
                if (needsLogin && current == null) throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                result = work();
                result.Request = request;
                result.CustomData = customData;
            }
            catch (Failure f)
            {
                error = new PlayFabError { Error = f.code, ErrorMessage = f.Message, CustomData = customData };
            }
            pending.Add(() =>
            {
                if (error != null) { if (onError != null) onError(error); }
                else if (onResult != null) onResult(result);
            });
        }

        internal static Account Find(string kind, string key)
        {
            return accounts.Find(a => a.Link(kind) == key);
        }

        internal static Account FindById(string id)
        {
            return accounts.Find(a => a.Id == id);
        }

        internal static LoginResult Login(string kind, string key, bool create, GetPlayerCombinedInfoRequestParams info)
        {
            if (string.IsNullOrEmpty(key)) throw new Failure(PlayFabErrorCode.InvalidParams, kind + " is missing");
            Account a = Find(kind, key);
            bool created = a == null;
            if (created)
            {
                if (!create) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                a = new Account { Id = random.Next().ToString("X8") + random.Next().ToString("X8") };
                a.Links[kind] = key;
                accounts.Add(a);
            }
            return StartSession(a, created, info);
        }

        internal static LoginResult LoginWithPassword(Account a, string password, PlayFabErrorCode code, GetPlayerCombinedInfoRequestParams info)
        {
            if (a == null || string.IsNullOrEmpty(password) || a.Password != password) throw new Failure(code, "Invalid name or password");
            return StartSession(a, false, info);
        }

        static LoginResult StartSession(Account a, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            current = a;
            // Only account info is ever filled in the payload, while the real service also returns
            // other requested data such as statistics, inventory or user data.
            return new LoginResult
            {
                PlayFabId = a.Id,
                SessionTicket = a.Id + "-" + random.Next().ToString("X8"),
                NewlyCreated = created,
                InfoResultPayload = info != null && info.GetUserAccountInfo ? new GetPlayerCombinedInfoResultPayload { AccountInfo = AccountInfo(a) } : null
            };
        }

        /// <summary>
        /// Each linked id is the stored link key, so FacebookId, GoogleId and SteamId hold the
        /// token, auth code or ticket the game sent, not the platform ids the real service returns.
        /// </summary>
        internal static UserAccountInfo AccountInfo(Account a)
        {
            return new UserAccountInfo
            {
                PlayFabId = a.Id,
                Username = a.Username,
                TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName },
                CustomIdInfo = a.Link("CustomId") == null ? null : new UserCustomIdInfo { CustomId = a.Link("CustomId") },
                FacebookInfo = a.Link("Facebook") == null ? null : new UserFacebookInfo { FacebookId = a.Link("Facebook") },
                AndroidDeviceInfo = a.Link("AndroidDevice") == null ? null : new UserAndroidDeviceInfo { AndroidDeviceId = a.Link("AndroidDevice") },
                GameCenterInfo = a.Link("GameCenter") == null ? null : new UserGameCenterInfo { GameCenterId = a.Link("GameCenter") },
                GoogleInfo = a.Link("Google") == null ? null : new UserGoogleInfo { GoogleId = a.Link("Google") },
                IosDeviceInfo = a.Link("IOSDevice") == null ? null : new UserIosDeviceInfo { IosDeviceId = a.Link("IOSDevice") },
                KongregateInfo = a.Link("Kongregate") == null ? null : new UserKongregateInfo { KongregateId = a.Link("Kongregate") },
                SteamInfo = a.Link("Steam") == null ? null : new UserSteamInfo { SteamId = a.Link("Steam") },
                PrivateInfo = new UserPrivateAccountInfo { Email = a.Email }
            };
        }

        internal static void Link(string kind, string key)
        {
            if (string.IsNullOrEmpty(key)) throw new Failure(PlayFabErrorCode.InvalidParams, kind + " is missing");
            Account owner = Find(kind, key);
            if (owner == current) return;
            if (owner != null) throw new Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This " + kind + " account is linked to another player");
            if (current.Link(kind) != null) throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "This player already has a linked " + kind + " account");
            current.Links[kind] = key;
        }

        internal static void Unlink(string kind)
        {
            if (!current.Links.Remove(kind)) throw new Failure(PlayFabErrorCode.AccountNotLinked, "No " + kind + " account is linked");
        }

        internal static string AddUsernamePassword(string username, string email, string password)
        {
            // The email format is not checked here, though the real service rejects malformed
            // addresses.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || password.Length < 6)
                throw new Failure(PlayFabErrorCode.InvalidParams, "Username, email and a password of 6 or more characters are required");
            if (accounts.Exists(a => a != current && a.Username == username)) throw new Failure(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            if (accounts.Exists(a => a != current && a.Email == email)) throw new Failure(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            current.Username = username;
            current.Email = email;
            current.Password = password;
            return username;
        }

        internal static string SetDisplayName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25) throw new Failure(PlayFabErrorCode.InvalidParams, "Display name must be 3 to 25 characters");
            // A taken name fails with UsernameNotAvailable here, while the real service reports
            // NameNotAvailable for display names.
            if (accounts.Exists(a => a != current && a.DisplayName == name)) throw new Failure(PlayFabErrorCode.UsernameNotAvailable, "Name not available");
            current.DisplayName = name;
            return name;
        }

        internal static int ChangeCurrency(string code, int delta)
        {
            if (string.IsNullOrEmpty(code)) throw new Failure(PlayFabErrorCode.InvalidParams, "VirtualCurrency is missing");
            int balance;
            current.Currency.TryGetValue(code, out balance);
            if (balance + delta < 0) throw new Failure(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            current.Currency[code] = balance + delta;
            return balance + delta;
        }
    }
}
