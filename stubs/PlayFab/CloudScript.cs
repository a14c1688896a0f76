// Stand-in for the PlayFab client SDK and service (PlayFab): the game's cloud functions, run over the in-memory store.
// Each answers {"ResultType": n, "Value": v}; versus points are kept per tier, globally and per weekly iteration.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using Account = PlayFab.PlayFabStandIn.Account;

namespace PlayFab
{
    internal static class CloudScript
    {
        const int TopCount = 3, AboveCount = 3, BelowCount = 3;
        static readonly DateTime firstWeek = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Runs the function at once in this process over the shared accounts, while PlayFab runs
        /// it on its servers; Logs stays empty and APIRequestsIssued stays 0 whatever the function
        /// does.
        /// </summary>
        public static ExecuteCloudScriptResult Run(ExecuteCloudScriptRequest request)
        {
            ExecuteCloudScriptResult result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
            JsonObject args = (JsonObject)JsonText.Parse(JsonText.Write(request.FunctionParameter ?? new Dictionary<string, object>()));
            Dictionary<string, object> answer = new Dictionary<string, object>();
            try
            {
                object value;
                answer["ResultType"] = Execute(PlayFabStandIn.current, request.FunctionName, args, out value);
                if (value != null) answer["Value"] = value;
            }
            catch (MissingMethodException e)
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = e.Message };
                return result;
            }
            catch (Exception e)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace };
                return result;
            }
            result.FunctionResult = JsonText.Parse(JsonText.Write(answer));
            return result;
        }

        static int Execute(Account a, string name, JsonObject args, out object value)
        {
            value = null;
            if (name != "SetSessionTicket" && a.ServerTicket != null && a.ServerTicket != Str(args, "SessionTicket")) return 7;
            int tier = args.ContainsKey("Tier") ? Int(args, "Tier") : 0;
            int score;
            switch (name)
            {
                case "SetSessionTicket":
                    a.ServerTicket = Str(args, "SessionTicket");
                    return 0;
                case "CheckSessionTicket":
                    return 0;
                case "UpdateFacebookData":
                    a.FacebookId = Str(args, "FacebookId");
                    a.FacebookName = Str(args, "FacebookName");
                    return 0;
                case "GetFacebookData":
                    value = FacebookInfo(a);
                    return 0;
                case "UpdateScore":
                    AddScore(a, Key(tier, Iteration()), Int(args, "Score"));
                    AddScore(a, Key(tier, null), Int(args, "Score"));
                    return 0;
                case "UpdatePower":
                    a.Power = Int(args, "Power");
                    return 0;
                case "UpdateGame":
                    a.Game = Str(args, "GameJson");
                    return 0;
                case "UpdatePowerAndGame":
                    a.Power = Int(args, "Power");
                    a.Game = Str(args, "Game");
                    return 0;
                case "GetGame":
                    Account player = PlayFabStandIn.FindById(Str(args, "PlayerId"));
                    value = player == null ? null : player.Game;
                    return 0;
                case "GetPlayers":
                    value = Players(a, args);
                    return 0;
                case "GetLeaderboad":
                    value = Leaderboard(a, Key(tier, (bool)args["Resettable"] ? Iteration() : (int?)null));
                    return 0;
                case "GetPreviousStatisticData":
                    string key = Key(tier, Iteration() - 1);
                    if (!PlayFabStandIn.accounts.Exists(x => x.Stats.ContainsKey(key))) return 4;
                    value = new Dictionary<string, object>
                    {
                        { "statistic", "VersusPointsTier" + tier }, { "iteration", Iteration() - 1 },
                        { "value", a.Stats.TryGetValue(key, out score) ? (object)score : null }
                    };
                    return 0;
                case "GetPreviousScore":
                    if (!a.Stats.TryGetValue(Key(tier, Iteration() - 1), out score)) return 5;
                    value = score;
                    return 0;
                case "GetPlayersLeaderboardData":
                    List<object> rows = new List<object>();
                    foreach (JsonObject row in (JsonArray)JsonText.Parse(Str(args, "Players")))
                        rows.Add(Row(Int(row, "position"), Int(row, "score"), Str((JsonObject)row["playerData"], "playfabId")));
                    value = rows;
                    return 0;
                default:
                    throw new MissingMethodException("No function named " + name + " was found to execute");
            }
        }

        static int Iteration()
        {
            return (int)Math.Floor((PlayFabStandIn.UtcNow() - firstWeek).TotalDays / 7);
        }

        static string Key(int tier, int? iteration)
        {
            return "Tier" + tier + (iteration.HasValue ? "/" + iteration.Value : string.Empty);
        }

        static void AddScore(Account a, string key, int delta)
        {
            int old;
            a.Stats.TryGetValue(key, out old);
            a.Stats[key] = Math.Max(0, old + delta);
        }

        static List<object> Players(Account caller, JsonObject args)
        {
            int center = caller.Power ?? 0;
            List<Account> pool = PlayFabStandIn.accounts.FindAll(x => x != caller && x.Game != null && x.Power.HasValue);
            List<object> picked = new List<object>();
            for (int draw = 1; draw <= 2; draw++)
            {
                int min = center - Int(args, "PowerMin" + draw), max = center + Int(args, "PowerMax" + draw);
                List<Account> fit = pool.FindAll(x => x.Power >= min && x.Power <= max);
                for (int i = Int(args, "Count" + draw); i > 0 && fit.Count > 0; i--)
                {
                    Account x = fit[PlayFabStandIn.random.Next(fit.Count)];
                    fit.Remove(x);
                    pool.Remove(x);
                    picked.Add(new Dictionary<string, object> { { "game", x.Game }, { "playerData", PlayerData(x.Id) } });
                }
            }
            return picked;
        }

        static List<object> Leaderboard(Account caller, string key)
        {
            List<Account> ranked = PlayFabStandIn.accounts.Where(x => x.Stats.ContainsKey(key)).OrderByDescending(x => x.Stats[key]).ToList();
            int p = ranked.IndexOf(caller);
            List<object> rows = new List<object>();
            for (int i = 0; i < ranked.Count; i++)
            {
                bool shown = p < TopCount + AboveCount + 1
                    ? i <= TopCount + AboveCount + BelowCount
                    : i < TopCount || (i >= p - AboveCount && i <= p + BelowCount);
                if (shown) rows.Add(Row(i, ranked[i].Stats[key], ranked[i].Id));
            }
            return rows;
        }

        static Dictionary<string, object> Row(int position, int score, string playfabId)
        {
            return new Dictionary<string, object> { { "position", position }, { "score", score }, { "playerData", PlayerData(playfabId) } };
        }

        static Dictionary<string, object> PlayerData(string playfabId)
        {
            Account a = PlayFabStandIn.FindById(playfabId);
            return new Dictionary<string, object> { { "playfabId", playfabId }, { "facebookInfo", a == null ? null : FacebookInfo(a) } };
        }

        static Dictionary<string, object> FacebookInfo(Account a)
        {
            return a.FacebookId == null ? null : new Dictionary<string, object> { { "FacebookId", a.FacebookId }, { "FullName", a.FacebookName } };
        }

        static string Str(JsonObject args, string key)
        {
            object v;
            return args.TryGetValue(key, out v) ? v as string : null;
        }

        static int Int(JsonObject args, string key)
        {
            return Convert.ToInt32(args[key]);
        }
    }
}
