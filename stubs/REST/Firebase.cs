// Stand-in for the Firebase realtime database REST client (the tree is kept in a local JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace REST
{
    public class DataSnapshot
    {
        JsonNode value;

        internal DataSnapshot(JsonNode value) { this.value = value; }

        public string FirstKey { get { JsonObject node = value as JsonObject; return node == null ? null : node.FirstOrDefault().Key; } }
        public string RawJson { get { JsonNode node = Firebase.Render(value); return node == null ? "null" : node.ToJsonString(); } }
    }

    public class Firebase
    {
        string path;

        Firebase(string path) { this.path = path; }

        /// <summary>
        /// host and credential are ignored: every instance uses the same local file instead of the
        /// database at host.
        /// </summary>
        public static Firebase CreateNew(string host, string credential = "") { return new Firebase(string.Empty); }

        public Firebase Child(string name) { return new Firebase(path + "/" + name); }

        public void SetValue(string json, bool isJson, string param = "") { Write(isJson ? JsonNode.Parse(json) : JsonValue.Create(json)); }

        public void SetValue(object value, string param = "") { Write(JsonSerializer.SerializeToNode(value)); }

        public void Delete(string param = "") { Write(null); }

        public void GetValueCallback(string param, Action<Firebase, DataSnapshot> callback)
        {
            JsonNode node = Load();
            foreach (string key in Keys()) node = node is JsonObject ? node[key] : null;
            callback(this, new DataSnapshot(node));
        }

        string[] Keys() { return path.Split('/', StringSplitOptions.RemoveEmptyEntries); }

        void Write(JsonNode value)
        {
            string[] keys = Keys();
            JsonObject root = Load(), node = root;
            // A non-object value written at the root empties the file here, while the service
            // would store that value at the root.
            if (keys.Length == 0) root = value as JsonObject;
            else
            {
                foreach (string key in keys.Take(keys.Length - 1))
                {
                    if (!(node[key] is JsonObject)) node[key] = new JsonObject();
                    node = (JsonObject)node[key];
                }
                node[keys.Last()] = value;
            }
            File.WriteAllText(FileName(), (Clean(root) ?? new JsonObject()).ToJsonString());
            UnityEngine.Engine.Record("Database " + path.TrimStart('/') + " = " + (value == null ? "null" : value.ToJsonString()));
        }

        static string FileName()
        {
            string file = Environment.GetEnvironmentVariable("GAME_DB");
            return string.IsNullOrEmpty(file) ? "database.json" : file;
        }

        static JsonObject Load()
        {
            return File.Exists(FileName()) ? (JsonObject)JsonNode.Parse(File.ReadAllText(FileName())) : new JsonObject();
        }

        // As the service stores it: lists become objects keyed by index, nulls and empty objects go away.
        static JsonNode Clean(JsonNode node)
        {
            IEnumerable<KeyValuePair<string, JsonNode>> items;
            if (node is JsonArray) items = ((JsonArray)node).Select((item, i) => new KeyValuePair<string, JsonNode>(i.ToString(), item));
            else if (node is JsonObject) items = (JsonObject)node;
            else return node == null ? null : node.DeepClone();
            JsonObject result = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> item in items)
            {
                JsonNode value = Clean(item.Value);
                if (value != null) result[item.Key] = value;
            }
            return result.Count == 0 ? null : result;
        }

        // Objects keyed 0, 1, 2... come back as lists when more than half the slots are filled.
        internal static JsonNode Render(JsonNode node)
        {
            JsonObject source = node as JsonObject;
            if (source == null) return node == null ? null : node.DeepClone();
            bool list = source.All(item => item.Key.Length > 0 && item.Key.Length < 9 && item.Key.All(char.IsAsciiDigit));
            int max = list ? source.Max(item => int.Parse(item.Key)) : 0;
            if (list && max + 1 < source.Count * 2)
            {
                JsonNode[] items = new JsonNode[max + 1];
                foreach (KeyValuePair<string, JsonNode> item in source) items[int.Parse(item.Key)] = Render(item.Value);
                return new JsonArray(items);
            }
            JsonObject result = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> item in source) result[item.Key] = Render(item.Value);
            return result;
        }
    }
}
