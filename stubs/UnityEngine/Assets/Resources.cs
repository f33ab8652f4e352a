// Stand-in for UnityEngine.Resources: text files under Engine.ResourcesPath, ScriptableObject/prefab descriptions (*.json), blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        internal static void reset() { sCache.Clear(); }

        public static Object Load(string pPath) { return Load(pPath, typeof(Object)); }
        public static T Load<T>(string pPath) where T : Object { return Load(pPath, typeof(T)) as T; }
        public static Object Load(string pPath, Type pType)
        {
            string key = pType.FullName + ":" + pPath.ToLowerInvariant();
            if (sCache.TryGetValue(key, out Object cached) && cached) return cached;
            Object result = loadFresh(pPath, pType);
            if (result != null) sCache[key] = result;
            return result;
        }
        public static T[] LoadAll<T>(string pPath) where T : Object { return LoadAll(pPath, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string pPath) { return LoadAll(pPath, typeof(Object)); }
        public static Object[] LoadAll(string pPath, Type pType)
        {
            string dir = findDirectory(pPath);
            if (dir == null) return new Object[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
                .Select(n => Load(pPath.TrimEnd('/') + "/" + n, pType)).Where(o => o != null).ToArray();
        }
        /// <summary>
        /// This only drops the cache entries that hold pAsset, so the next Load builds a new
        /// object; the object itself is left as it is. Unity unloads the asset's data instead, and
        /// it refuses GameObjects and components, which this stub accepts.
        /// </summary>
        public static void UnloadAsset(Object pAsset)
        {
            foreach (var e in sCache.Where(e => e.Value == (object)pAsset).ToList()) sCache.Remove(e.Key);
        }

        // Like Unity, paths are matched without regard to case; pExtension is preferred when several files share the name.
        static string findDirectory(string pPath)
        {
            string dir = Engine.ResourcesPath;
            foreach (string part in pPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return dir;
        }
        static string findFile(string pPath, string pExtension)
        {
            int slash = pPath.LastIndexOf('/');
            string dir = findDirectory(slash < 0 ? "" : pPath.Substring(0, slash));
            if (dir == null || !Directory.Exists(dir)) return null;
            string stem = pPath.Substring(slash + 1);
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => pExtension != null && f.EndsWith(pExtension) ? 0 : 1).FirstOrDefault();
        }

        static Object loadFresh(string pPath, Type pType)
        {
            string leaf = Path.GetFileName(pPath);
            if (typeof(ScriptableObject).IsAssignableFrom(pType) || pType == typeof(GameObject) || typeof(Component).IsAssignableFrom(pType))
            {
                string file = findFile(pPath, ".json");
                // Prefabs and ScriptableObjects are built from a JSON description file rather than
                // from Unity's own asset files. When no such file exists the result is null, as in
                // Unity.
                if (file == null) return null;
                JToken json = JToken.Parse(File.ReadAllText(file));
                if (typeof(ScriptableObject).IsAssignableFrom(pType)) return Description.scriptableObject(pType, (JObject)json, leaf);
                GameObject prefab = Description.prefab(json as JObject, leaf, pType == typeof(GameObject) ? null : pType);
                return pType == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(pType);
            }
            if (pType == typeof(TextAsset) || pType == typeof(Object))
            {
                string file = findFile(pPath, ".txt");
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = leaf };
                if (pType == typeof(TextAsset)) return null;
            }
            if (pType == typeof(Object) || pType.IsAbstract) return null;
            // A missing file still gives a blank asset of any other concrete type, such as a
            // Sprite or an AudioClip, named after the path's last part. Unity's Resources.Load
            // returns null when nothing is at the path.
            return Description.blankAsset(pType, leaf);
        }
    }

    // Builds ScriptableObjects and prefabs from the JSON descriptions of Resources (format in the project notes);
    // prefab objects carry a RectTransform, like the blank objects of FillBlankReferences.
    internal static class Description
    {
        internal static bool isPrefabType(Type pType) { return pType == typeof(GameObject) || typeof(Component).IsAssignableFrom(pType); }

        internal static Object blankAsset(Type pType, string pName, Func<FieldInfo, bool> pIsPrefabField = null)
        {
            if (pType.IsAbstract) return null;
            if (isPrefabType(pType)) return blankPrefab(pType, pName, pIsPrefabField);
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(pType)) o = ScriptableObject.CreateInstance(pType);
            else o = (Object)Serial.create(pType);
            o.name = pName;
            return o;
        }
        static Object blankPrefab(Type pType, string pName, Func<FieldInfo, bool> pIsPrefabField)
        {
            GameObject go = prefab(new JObject(), pName, pType == typeof(GameObject) ? null : pType, pIsPrefabField);
            return pType == typeof(GameObject) ? (Object)go : go.GetComponent(pType);
        }

        internal static ScriptableObject scriptableObject(Type pType, JObject pJson, string pName)
        {
            var so = (ScriptableObject)Activator.CreateInstance(pType, true);
            so.name = pName;
            foreach (FieldInfo f in Serial.fields(pType))
            {
                JToken token = pJson[f.Name];
                if (token != null) f.SetValue(so, value(f.FieldType, token, f.Name, f.GetValue(so)));
                else if (f.GetValue(so) == null) f.SetValue(so, typeof(Object).IsAssignableFrom(f.FieldType) ? blankAsset(f.FieldType, f.Name) : Serial.emptyValue(f.FieldType));
            }
            so.awake();
            return so;
        }
        static object value(Type pType, JToken pToken, string pName, object pCurrent)
        {
            Type element = Serial.elementType(pType);
            if (element != null && typeof(Object).IsAssignableFrom(element) && (pToken.Type == JTokenType.Integer || pToken.Type == JTokenType.Array))
            {
                var items = new List<object>();
                if (pToken.Type == JTokenType.Integer)
                {
                    for (int i = 0; i < (int)pToken; i++) items.Add(blankAsset(element, pName + "_" + i));
                }
                else
                {
                    int i = 0;
                    foreach (JToken t in pToken) items.Add(single(element, t, pName + "_" + i++));
                }
                return JsonUtility.collection(pType, items);
            }
            if (typeof(Object).IsAssignableFrom(pType)) return single(pType, pToken, pName);
            return JsonUtility.read(pType, pToken, pCurrent);
        }
        static Object single(Type pType, JToken pToken, string pName)
        {
            if (pToken.Type == JTokenType.Null) return null;
            if (isPrefabType(pType) && pToken is JObject o)
            {
                GameObject go = prefab(o, pName, pType == typeof(GameObject) ? null : pType);
                return pType == typeof(GameObject) ? (Object)go : go.GetComponent(pType);
            }
            return blankAsset(pType, pToken.Type == JTokenType.String ? (string)pToken : pName);
        }

        // {"name": "...", "components": ["TypeName", ...], "children": [ {...}, ... ]}; pRequired is always added.
        internal static GameObject prefab(JObject pJson, string pName, Type pRequired, Func<FieldInfo, bool> pIsPrefabField = null)
        {
            SceneData.sPrefabScope++;
            try
            {
                GameObject go = build(pJson ?? new JObject(), pName, pRequired);
                BlankFiller.fill(go, pIsPrefabField);
                return go;
            }
            finally
            {
                SceneData.sPrefabScope--;
            }
        }
        static GameObject build(JObject pJson, string pName, Type pRequired)
        {
            var go = new GameObject((string)pJson["name"] ?? pName, SceneData.constructionScene(), true);
            if (pJson["components"] is JArray components)
            {
                foreach (JToken c in components)
                {
                    Type t = Serial.findType((string)c);
                    if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) Debug.LogError("Resources: unknown component type '" + c + "' in prefab '" + go.name + "'");
                    else go.AddComponent(t);
                }
            }
            if (pRequired != null && go.GetComponent(pRequired) == null) go.AddComponent(pRequired);
            if (pJson["children"] is JArray children)
            {
                foreach (JToken c in children)
                {
                    GameObject child = build(c as JObject ?? new JObject(), "Child", null);
                    child.transform.SetParent(go.transform, false);
                }
            }
            return go;
        }
    }
}
