// Stand-in for the Firebase Realtime Database: one JSON tree kept in a file in the cloud folder (see FirebaseApp);
// reads and writes complete on a worker thread like the service's tasks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static FirebaseDatabase sDefault;

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                if (sDefault == null) sDefault = new FirebaseDatabase();
                return sDefault;
            }
        }

        public DatabaseReference GetReference(string path) { return new DatabaseReference(DatabaseReference.split(path)); }

        static readonly object sLock = new object();

        static string file { get { return Path.Combine(FirebaseApp.cloudPath, "database.json"); } }

        internal static object read(string[] pPath)
        {
            lock (sLock)
            {
                JsonNode node = load();
                foreach (string key in pPath)
                {
                    node = (node as JsonObject)?[key];
                }
                return toValue(node);
            }
        }

        // A null value removes the node; parents left empty go too, as the service keeps no empty nodes.
        internal static void write(string[] pPath, object pValue)
        {
            lock (sLock)
            {
                JsonObject root = load() as JsonObject ?? new JsonObject();
                JsonNode value = pValue == null ? null : JsonSerializer.SerializeToNode(pValue);
                if (pPath.Length == 0)
                {
                    // A root write whose value is not a JSON object leaves an empty tree in this
                    // stub. The Realtime Database can hold a single leaf value at its root.
                    root = value as JsonObject ?? new JsonObject();
                }
                else
                {
                    var chain = new List<JsonObject> { root };
                    for (int i = 0; i < pPath.Length - 1; i++)
                    {
                        JsonObject next = chain[i][pPath[i]] as JsonObject;
                        if (next == null)
                        {
                            if (value == null) break;
                            next = new JsonObject();
                            chain[i][pPath[i]] = next;
                        }
                        chain.Add(next);
                    }
                    if (value != null) chain[pPath.Length - 1][pPath[pPath.Length - 1]] = value;
                    else if (chain.Count == pPath.Length)
                    {
                        chain[pPath.Length - 1].Remove(pPath[pPath.Length - 1]);
                        for (int i = chain.Count - 1; i > 0 && chain[i].Count == 0; i--) chain[i - 1].Remove(pPath[i - 1]);
                    }
                }
                FirebaseApp.writeCloudFile(file, Encoding.UTF8.GetBytes(root.ToJsonString()));
            }
        }

        static JsonNode load()
        {
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        }

        // Leaves come back as string, long, double or bool; objects as Dictionary<string, object>.
        static object toValue(JsonNode pNode)
        {
            if (pNode == null) return null;
            if (pNode is JsonObject obj) return obj.ToDictionary(p => p.Key, p => toValue(p.Value));
            if (pNode is JsonArray array) return array.Select(toValue).ToList();
            JsonElement e = pNode.GetValue<JsonElement>();
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                default: return null;
            }
        }
    }

    public class Query
    {
        internal readonly string[] mPath;

        internal Query(string[] pPath) { mPath = pPath; }

        public Task<DataSnapshot> GetValueAsync()
        {
            return UnityEngine.Engine.Outside(Task.Run(() => new DataSnapshot(FirebaseDatabase.read(mPath))));
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string[] pPath) : base(pPath) { }

        public DatabaseReference Child(string pathString) { return new DatabaseReference(mPath.Concat(split(pathString)).ToArray()); }

        public Task SetValueAsync(object value) { return UnityEngine.Engine.Outside(Task.Run(() => FirebaseDatabase.write(mPath, value))); }

        public Task RemoveValueAsync() { return UnityEngine.Engine.Outside(Task.Run(() => FirebaseDatabase.write(mPath, null))); }

        /// <summary>
        /// Keys are not checked here. The Realtime Database rejects paths that contain '.', '#',
        /// '$', '[' or ']'.
        /// </summary>
        internal static string[] split(string pPath)
        {
            return (pPath ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public class DataSnapshot
    {
        internal DataSnapshot(object pValue) { Value = pValue; }

        public object Value { get; private set; }
    }
}
