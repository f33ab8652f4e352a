// Stand-in for UnityEngine.Application, Debug, PlayerPrefs (a JSON file in the data folder) and Screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Application, Debug, PlayerPrefs and Screen answer with fixed or stored values; Debug writes
    /// to the console when Engine.LogToConsole is set and passes each message to
    /// Application.raiseLog.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string sPersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        internal static void reset(string pDataPath)
        {
            sPersistentDataPath = pDataPath;
            logMessageReceived = null;
            quitting = null;
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        // Like Unity, logMessageReceived only hears the main thread (the one running Engine.Step).
        internal static void raiseLog(string pCondition, string pStackTrace, LogType pType)
        {
            if (Engine.isMainThread) logMessageReceived?.Invoke(pCondition, pStackTrace, pType);
        }

        /// <summary>
        /// Unlike Unity, which reports the running build, these are fixed: always an Android
        /// player, never the editor, with a fixed version, identifier and product name.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return sPersistentDataPath; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static string productName { get { return "Game"; } }
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { Engine.requestQuit(); }
        internal static void raiseQuitting() { quitting?.Invoke(); }
        /// <summary>
        /// Unity opens the link in a browser; here it is only logged.
        /// </summary>
        public static void OpenURL(string pUrl) { Debug.Log("OpenURL: " + pUrl); }
    }

    public static class Debug
    {
        static void write(LogType pType, object pMessage, string pStackTrace)
        {
            string text = pMessage == null ? "Null" : pMessage.ToString();
            if (Engine.LogToConsole) Console.WriteLine("[" + pType + "] " + text + (Engine.LogStackTraces && pType == LogType.Exception ? "\n" + pStackTrace : ""));
            Application.raiseLog(text, pStackTrace, pType);
        }
        static string trace() { return new StackTrace(2, false).ToString(); }

        public static void Log(object pMessage) { write(LogType.Log, pMessage, ""); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to point at that object from the
        /// console.
        /// </summary>
        public static void Log(object pMessage, Object pContext) { write(LogType.Log, pMessage, ""); }
        public static void LogWarning(object pMessage) { write(LogType.Warning, pMessage, ""); }
        public static void LogWarning(object pMessage, Object pContext) { write(LogType.Warning, pMessage, ""); }
        public static void LogError(object pMessage) { write(LogType.Error, pMessage, trace()); }
        public static void LogError(object pMessage, Object pContext) { write(LogType.Error, pMessage, trace()); }
        public static void LogException(Exception pException) { LogException(pException, null); }
        public static void LogException(Exception pException, Object pContext)
        {
            write(LogType.Exception, pException.GetType().Name + ": " + pException.Message, pException.StackTrace ?? "");
        }
        public static void Assert(bool pCondition) { if (!pCondition) write(LogType.Assert, "Assertion failed", trace()); }
        public static void Assert(bool pCondition, object pMessage) { if (!pCondition) write(LogType.Assert, pMessage, trace()); }
    }

    // Kept as {"key": {"i"|"f"|"s": value}} in <persistentDataPath>/PlayerPrefs.json: loaded on Engine.Reset, written on Save and on quit.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sValues;

        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> values { get { if (sValues == null) load(); return sValues; } }

        internal static void load()
        {
            sValues = new Dictionary<string, object>();
            if (!File.Exists(file)) return;
            foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                var v = (JObject)p.Value;
                if (v["i"] != null) sValues[p.Name] = (int)v["i"];
                else if (v["f"] != null) sValues[p.Name] = (float)v["f"];
                else sValues[p.Name] = (string)v["s"];
            }
        }
        public static void Save()
        {
            var root = new JObject();
            foreach (var e in values)
            {
                string kind = e.Value is int ? "i" : e.Value is float ? "f" : "s";
                root[e.Key] = new JObject { [kind] = JToken.FromObject(e.Value) };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, root.ToString(Formatting.Indented));
        }

        public static void SetInt(string pKey, int pValue) { values[pKey] = pValue; }
        public static void SetFloat(string pKey, float pValue) { values[pKey] = pValue; }
        public static void SetString(string pKey, string pValue) { values[pKey] = pValue ?? ""; }
        public static int GetInt(string pKey, int pDefault = 0) { return values.TryGetValue(pKey, out object v) && v is int i ? i : pDefault; }
        public static float GetFloat(string pKey, float pDefault = 0f) { return values.TryGetValue(pKey, out object v) && v is float f ? f : pDefault; }
        public static string GetString(string pKey, string pDefault = "") { return values.TryGetValue(pKey, out object v) && v is string s ? s : pDefault; }
        public static bool HasKey(string pKey) { return values.ContainsKey(pKey); }
        public static void DeleteKey(string pKey) { values.Remove(pKey); }
        public static void DeleteAll() { values.Clear(); }
    }

    // A portrait phone screen.
    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, the size never changes with the device or window.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }
}
