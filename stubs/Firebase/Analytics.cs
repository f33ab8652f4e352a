// Stand-in for Firebase Analytics: events and user properties go to the log instead of the service.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string mName;
        internal readonly object mValue;

        public Parameter(string parameterName, string parameterValue) { mName = parameterName; mValue = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { mName = parameterName; mValue = parameterValue; }

        public override string ToString() { return mName + "=" + mValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { log(name); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { log(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { log(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, double parameterValue) { Debug.Log("FirebaseAnalytics.LogEvent " + name + " {" + parameterName + "=" + parameterValue + "}"); }
        public static void LogEvent(string name, params Parameter[] parameters) { log(name, parameters); }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("FirebaseAnalytics.SetUserProperty " + name + "=" + property);
        }

        static void log(string pName, params Parameter[] pParameters)
        {
            Debug.Log("FirebaseAnalytics.LogEvent " + pName + " {" + string.Join(", ", pParameters.Select(p => p.ToString())) + "}");
        }
    }
}
