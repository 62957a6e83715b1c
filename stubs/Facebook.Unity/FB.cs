// Stand-in for the Facebook SDK for Unity (no Facebook here: a local account read from a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface ILoginResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IShareResult : IResult { }

    class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public Texture2D Texture { get; set; }

        public Result(Dictionary<string, object> answer)
        {
            ResultDictionary = answer;
            RawResult = answer == null ? null : JsonSerializer.Serialize(answer);
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public class FB
    {
        // The session is kept on the device between runs, as the SDK does.
        const string sessionKey = "FB.Permissions";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Engine.NextFrame(() => {
                IsInitialized = true;
                if (PlayerPrefs.HasKey(sessionKey)) SetSession(PlayerPrefs.GetString(sessionKey).Split(','));
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// This does nothing in the stub; the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            List<string> asked = permissions == null ? new List<string>() : permissions.ToList();
            Engine.NextFrame(() => {
                Result result;
                if (Offline())
                    result = new Result(null) { Error = "Network unreachable" };
                else if (Equals(Value(Account(), "cancel"), true))
                    result = new Result(new Dictionary<string, object> { { "cancelled", true } }) { Cancelled = true };
                else
                {
                    // Every permission that was asked for is granted and added to those already
                    // held; with the SDK, the player can decline some.
                    if (IsLoggedIn) asked = asked.Union(AccessToken.CurrentAccessToken.Permissions).ToList();
                    SetSession(asked.ToArray());
                    PlayerPrefs.SetString(sessionKey, string.Join(",", asked));
                    PlayerPrefs.Save();
                    result = new Result(new Dictionary<string, object> { { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", Value(Account(), "id") }, { "granted_permissions", string.Join(",", asked) } });
                }
                if (callback != null) callback(result);
            });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Engine.NextFrame(() => {
                Result result = Offline() || !IsLoggedIn ? new Result(null) { Error = Offline() ? "Network unreachable" : "An active access token must be used" } : Graph(query);
                if (callback != null) callback(result);
            });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            string ids = to == null ? string.Empty : string.Join(",", to);
            Engine.Record("FB.AppRequest \"" + message + "\" to " + ids);
            // No dialog is shown: the callback always gets request "1" and the given ids and is
            // never cancelled, while the SDK's dialog can be cancelled.
            Engine.NextFrame(() => {
                if (callback != null) callback(new Result(new Dictionary<string, object> { { "request", "1" }, { "to", ids } }));
            });
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Engine.Record("FB.FeedShare " + link);
            // As with AppRequest, no dialog is shown and the result always has id "1".
            Engine.NextFrame(() => {
                if (callback != null) callback(new Result(new Dictionary<string, object> { { "id", "1" } }));
            });
        }

        static Result Graph(string query)
        {
            Dictionary<string, object> account = Account();
            string path = query.Split('?')[0];
            // A profile picture is a blank 50 by 50 texture here, not the image that the Graph API
            // returns.
            if (path.EndsWith("/picture"))
                return new Result(null) { Texture = new Texture2D(50, 50) };
            if (path.EndsWith("friends"))
            {
                List<object> data = new List<object>();
                foreach (Dictionary<string, object> friend in (Value(account, "friends") as List<object>) ?? new List<object>())
                {
                    string id = Convert.ToString(Value(friend, "id")), name = Convert.ToString(Value(friend, "name"));
                    data.Add(Fields(new Dictionary<string, object> {
                        { "id", id }, { "name", name }, { "first_name", name.Split(' ')[0] },
                        { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + id + "/picture" } } } } } }, query));
                }
                return new Result(new Dictionary<string, object> { { "data", data } });
            }
            // Any other path, whatever node it names, answers with the local account's string
            // fields and its id.
            Dictionary<string, object> me = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> item in account)
                if (item.Value is string || item.Key == "id") me[item.Key] = Convert.ToString(item.Value);
            return new Result(Fields(me, query));
        }

        // Keeps the id and the fields that the query asks for.
        static Dictionary<string, object> Fields(Dictionary<string, object> all, string query)
        {
            int start = query.IndexOf("fields=");
            if (start < 0) return all;
            string[] fields = query.Substring(start + 7).Split('&')[0].Split(',');
            return all.Where(item => item.Key == "id" || fields.Contains(item.Key)).ToDictionary(item => item.Key, item => item.Value);
        }

        static void SetSession(string[] permissions)
        {
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = "local-token-" + Value(Account(), "id"), Permissions = permissions };
        }

        static bool Offline()
        {
            return Application.internetReachability == NetworkReachability.NotReachable;
        }

        static Dictionary<string, object> Account()
        {
            string file = Environment.GetEnvironmentVariable("GAME_FB_ACCOUNT");
            if (string.IsNullOrEmpty(file)) file = "facebook-account.json";
            return (Dictionary<string, object>)Json.Deserialize(File.Exists(file) ? File.ReadAllText(file) :
                @"{""id"":""100001"",""name"":""Local Player"",""email"":""player@example.com"",""friends"":[{""id"":""100002"",""name"":""Anna Berg""},{""id"":""100003"",""name"":""Ben Carter""},{""id"":""100004"",""name"":""Clara Diaz""}]}");
        }

        static object Value(Dictionary<string, object> dictionary, string key)
        {
            object value;
            dictionary.TryGetValue(key, out value);
            return value;
        }
    }
}
