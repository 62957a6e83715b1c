// Stand-in for Firebase Remote Config (fetched values come from a local JSON file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Facebook.MiniJSON;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        internal string value;

        public string StringValue { get { return value ?? string.Empty; } }
        public bool BooleanValue { get { return StringValue.ToLower() == "true" || StringValue == "1"; } }
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> defaults = new Dictionary<string, string>(), active = new Dictionary<string, string>(), fetched;

        public static ConfigInfo Info { get; } = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
        public static IEnumerable<string> Keys { get { return active.Keys.Union(defaults.Keys); } }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = values.ToDictionary(item => item.Key, item => Text(item.Value));
        }

        /// <summary>
        /// cacheExpiration is ignored here: each call reads the file again, while Firebase serves a
        /// cached fetch within that time and may throttle.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                Engine.Record("RemoteConfig fetch Failure");
                return Task.FromException(new Exception("Network unreachable"));
            }
            string file = Environment.GetEnvironmentVariable("GAME_REMOTE_CONFIG");
            if (string.IsNullOrEmpty(file)) file = "remote-config.json";
            fetched = File.Exists(file) ? ((Dictionary<string, object>)Json.Deserialize(File.ReadAllText(file))).ToDictionary(item => item.Key, item => Text(item.Value)) : new Dictionary<string, string>();
            Info.LastFetchStatus = LastFetchStatus.Success;
            Engine.Record("RemoteConfig fetch Success {" + string.Join(",", fetched.Select(item => item.Key + "=" + item.Value)) + "}");
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (!active.TryGetValue(key, out value)) defaults.TryGetValue(key, out value);
            return new ConfigValue { value = value };
        }

        static string Text(object value)
        {
            return value is bool ? value.ToString().ToLower() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
